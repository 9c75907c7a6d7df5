/// <summary>
/// Holds one read-only row of the online ranking, built by RankingManager from a server record; the
/// attack value arrives as a decimal string and BigInteger.Parse turns it into a number, throwing
/// if the string is null or not an integer.
/// </summary>
public class RankingData
{
    public readonly int rankNum;
    public readonly string name;
    public readonly int rank;
    public readonly int floor;
    public readonly int tensei;
    public readonly int chara;
    public readonly int other;
    public readonly System.Numerics.BigInteger atk;
    public readonly string objectid;

    public RankingData(int rankNum, string name, int floor, int tensei, int chara, int other, string atk, string objectid)
    {
        this.rankNum = rankNum;
        this.name = name;
        this.floor = floor;
        this.tensei = tensei;
        this.chara = chara;
        this.other = other;
        this.atk = System.Numerics.BigInteger.Parse(atk);
        this.objectid = objectid;
    }
}
