/*
 * Runs the main battle screen: it pools effect and pickup prefabs, spawns and sizes each enemy,
 * applies damage from taps and other callers, and plays the defeat sequence that drops coins and
 * dia and advances the floor. Floors divisible by 10 get a boss with warning banners and a
 * repeating bullet-attack coroutine, and floors divisible by 100 get a stronger variant. game_type
 * gates damage: a kill sets GAME_READY, the boss defeat coroutine sets GAME_STOP, and CreateEnemy
 * puts GAME_PLAY back after 0.2 s. The same component also drives the five footer tabs, the gold
 * and dia counters, the rebirth reset and a real-DPS reading taken once per second.
 */
using PrefabsCache;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BigInteger = System.Numerics.BigInteger;
using TMPro;

/// <summary>
/// Singleton scene controller; Awake keeps the first instance alive across scene loads and removes
/// the PlayManager component from any duplicate.
/// </summary>
public class PlayManager : SingletonMonoBehaviour<PlayManager> {

    /// <summary>
    /// GAME_PLAY is the only state in which DamageEnemy applies damage; GAME_READY is set the
    /// moment an enemy's HP reaches zero, and GAME_STOP is held for a boss defeat sequence, which
    /// also ends EnemyAttackCoroutine at its next check.
    /// </summary>
    public enum eGameType {
        GAME_PLAY = 0,
        GAME_READY = 1,
        GAME_STOP = 2,
    }
    /// <summary>
    /// Public and assigned from several places; any value other than GAME_PLAY makes DamageEnemy
    /// return at once, so hits that land after a kill are dropped rather than carried to the next
    /// enemy.
    /// </summary>
    public eGameType game_type = eGameType.GAME_PLAY;

    /// <summary>
    /// Init sets this to false, after which the guarded OnDebug handlers return at once; while
    /// true, UpdateTensei also enables the rebirth button at any floor.
    /// </summary>
    private bool debug = true;
    private const float ENEMY_CREATE_TIME = 0.2f;//敵の出現時の動作の時間
    private const float ENEMY_DELETE_TIME = 0.2f;//敵の移動する時間

    /// <summary>
    /// These values double as indexes into footer_list and as the cases of the OnTab switch;
    /// TAB_NONE means no panel is open.
    /// </summary>
    private const int TAB_NONE = -1;
    private const int TAB_SKILL = 0;
    private const int TAB_CHARA = 1;
    private const int TAB_GACHA = 2;
    private const int TAB_TENSEI = 3;
    private const int TAB_OTHER = 4;
    /// <summary>
    /// Holds the tab last opened by OnTab; CloseTabAll resets it to TAB_NONE, so pressing the same
    /// footer button twice closes the panel instead of reopening it.
    /// </summary>
    private int tab_type = TAB_NONE;

    /// <summary>
    /// Countdown used by Update; it starts at zero, so the first frame already refreshes the
    /// visible panel, and after that the refresh runs every UPDATE_TIME seconds.
    /// </summary>
    private float update_rest;
    private const float UPDATE_TIME = 3.0f;

    /// <summary>
    /// Indexed by the TAB_ constants; each button needs a child named "Text" with a Text component,
    /// because OnTab and CloseTabAll look it up by that name to recolour and scale it.
    /// </summary>
    public Button[] footer_list;

    public Image image_enemy_shadow;

    public Image image_enemy;
    public CanvasGroup canvas_group_enemy_hp;
    /// <summary>
    /// Resting local position of the enemy image, captured in Init; each hit snaps the x back to it
    /// before starting a new recoil, so recoils never drift.
    /// </summary>
    private Vector2 enemy_pos = new Vector2();
    /// <summary>
    /// The current hit-recoil tween; it is killed before each new hit so overlapping recoils do not
    /// add up.
    /// </summary>
    private Tweener enemy_tween = null;

    public Slider slider_enemy_hp;
    public Text text_enemy_hp;
    public Image image_enemy_rare;
    public Image image_enemy_name;
    public Text text_enemy_rare;
    public Text text_enemy_name;
    public Transform enemy_hp_back_transform;
    /// <summary>
    /// Tween that shrinks the back HP bar after the slider, giving a trailing bar; killed before a
    /// new one starts and when a new enemy appears.
    /// </summary>
    private Tweener tween_enemy_hp = null;

    public Text text_floor;
    public Image image_floor;

    public Image image_bg;

    public Image image_gold;
    public Image image_dia;
    /// <summary>
    /// Pulse tweens for the gold and dia icons, kept so a new pulse can kill the previous one
    /// before resetting the scale.
    /// </summary>
    private Tween gold_tween = null;
    private Tween dia_tween = null;

    /// <summary>
    /// Sum of all damage passed to DamageEnemy in the current second; RealDpsCoroutine shows it and
    /// sets it back to zero every second.
    /// </summary>
    public System.Numerics.BigInteger real_dps;

    /// <summary>
    /// Parent for the pooled damage-number texts; Awake reads it before the singleton check, so it
    /// must already be set in the inspector.
    /// </summary>
    public GameObject canvas = null;

    /// <summary>
    /// Parent for pooled knives, coins, dia and bullets; CreateBullet reparents each bullet here.
    /// </summary>
    public GameObject fw_canvas = null;
    public GameObject fr_canvas = null;

    public GameObject group_skill;
    public CanvasGroup canvas_group_skill;
    public GameObject scroll_skill;
    public GameObject view_skill;
    public Text text_skill_updown;

    public GameObject group_chara;
    public CanvasGroup canvas_group_chara;
    public GameObject scroll_chara;
    public Image view_chara;
    public GameObject content_chara;
    public Text text_chara_updown;

    public GameObject group_gacha;
    public CanvasGroup canvas_group_gacha;
    public GameObject image_gacha;
    public Text text_gacha_dia;
    public Text text_gacha_count;
    public Button button_gacha;
    public GameObject gacha;

    public GameObject group_tensei;
    public CanvasGroup canvas_group_tensei;
    public GameObject image_tensei;
    public Text text_tensei;
    public Text text_tensei_tap;
    public Button button_tensei;
    /// <summary>
    /// The rebirth confirmation panel spawned by OnTenseiReady; a second call slides the old one
    /// away before creating a new one.
    /// </summary>
    private GameObject tensei;

    public GameObject group_other;
    public CanvasGroup canvas_group_other;
    public GameObject image_other;
    public GameObject content_other;

    public Text text_other_count;
    public Text text_other_all_count;
    public Text text_other_total;
    public Text text_other_coin;

    public Image image_other_scale;
    public Image image_other_scale_rare;
    public Text text_other_scale_rare;
    public Image image_other_scale_back;
    public Image image_other_scale_chara;
    public Text text_other_scale_name;

    public Text text_gold;
    public Text text_dia;
    public Text text_tap;

    public Text text_dps;
    public Text text_real_dps;
    /// <summary>
    /// Copy of the last full one-second real_dps reading, taken before real_dps is cleared, so
    /// readers get a complete second instead of a partial sum.
    /// </summary>
    public System.Numerics.BigInteger real_dps_twitter;

    /// <summary>
    /// One row per player character, kept in the same order as the children of content_chara;
    /// AddChara inserts at matching list and sibling positions.
    /// </summary>
    private List<ScriptChara> chara_list = new List<ScriptChara>();

    /// <summary>
    /// The open status panel, if any; Status slides an existing one away and destroys it before
    /// making a new one.
    /// </summary>
    public GameObject status = null;

    public CanvasGroup group_warning1;
    public Image image_warning1;
    public Text text_warning1;

    public CanvasGroup group_warning2;
    public Image image_warning2;
    public Text text_warning2;

    public CanvasGroup group_warning3;
    public TextMeshProUGUI text_warning3;
    public Image warning_enemy;
    /// <summary>
    /// Index 0 is shown for floors divisible by 100 and index 1 for other floors divisible by 10;
    /// the matching defeat branch hides it again, and TenseiStart hides every entry.
    /// </summary>
    public GameObject[] magic_circle;

    private Vector2 start_pos = new Vector2();

    private GameObject option = null;
    private GameObject ranking = null;
    private GameObject help = null;

    /// <summary>
    /// Cleared at the start of every Update; OnTap returns once it reaches 1, so at most one tap
    /// deals damage per frame.
    /// </summary>
    private int tap_count = 0;
    /// <summary>
    /// Never cleared; OnTap uses it modulo 3 to cycle the normal hit effect blue, yellow, orange.
    /// </summary>
    private int tap_count_color = 0;
    /// <summary>
    /// The card-drop popup from the last successful AddEnemy roll; a still-active one is closed
    /// before a new one opens.
    /// </summary>
    private GameObject other_get;

    private bool skill_scale = false;//スキル画面でスケールしているか
    private bool chara_scale = false;//仲間画面でスケールしているか

    /// <summary>
    /// Its brightness is raised to 1.5 on each hit and put back to 1.0 by EnemyDamageEnd, giving
    /// the white flash.
    /// </summary>
    public _2dxFX_ColorChange color_change;
    private Tween tween_color_change = null;

    /// <summary>
    /// Handle to the running boss defeat sequence, kept so TenseiStart can stop it part-way
    /// through.
    /// </summary>
    private Coroutine enemy_damage_coroutine;

    /// <summary>
    /// Chosen once per attack volley; CreateBullet reads the current value when each bullet spawns,
    /// so bullets launched later by delayed coroutines take whatever colour is current at that
    /// moment.
    /// </summary>
    private int bullet_color = 0;

    /// <summary>
    /// Dia cost of one gacha draw; UpdateGacha enables the button when the balance is at least
    /// this, and OnGachaStart checks the balance again before spending.
    /// </summary>
    private const int USE_GACHA_DIA = 10;

    /// <summary>
    /// Pools are filled first, then the singleton check runs, then Init; the count passed to each
    /// CreateInstance is how many instances that pool pre-creates.
    /// </summary>
    void Awake() {
        // Damage-number texts go under the main canvas, while pickups and bullets go under the fw
        // canvas; the effect pools below are created without a parent.
        Prefab.TextWhite.CreateInstance(50, GetCanvas().transform);
        Prefab.TextYellow.CreateInstance(50, GetCanvas().transform);
        Prefab.TextBlack.CreateInstance(100, GetCanvas().transform);

        Prefab.Knife.CreateInstance(5, GetFWCanvas().transform);
        Prefab.Coin.CreateInstance(150, GetFWCanvas().transform);
        Prefab.Dia.CreateInstance(10, GetFWCanvas().transform);

        Prefab.punch_1.CreateInstance(30);
        Prefab.punch_2.CreateInstance(30);
        Prefab.e_lightning_hit_1.CreateInstance(30);
        Prefab.e_fire_hit_1.CreateInstance(30);
        Prefab.hit_blue_2.CreateInstance(5);
        Prefab.hit_orange_2.CreateInstance(5);
        Prefab.hit_yellow_2.CreateInstance(5);
        Prefab._2D_PickItem_03.CreateInstance(20);
        Prefab.Bullet.CreateInstance(15, GetFWCanvas().transform);
        Prefab._3D_Hit_03.CreateInstance(5);
        Prefab.Energy21.CreateInstance(50);
        Prefab.Energy5.CreateInstance(80);

        // Destroy(this) removes only this component, not its game object; returning here keeps a
        // duplicate from running Init a second time.
        if (this != SingletonMonoBehaviour<PlayManager>.Instance) {
            Destroy(this);
            return;
        }

        DontDestroyOnLoad(this.gameObject);

        Init();
    }

    /// <summary>
    /// Sets up the screen in an order that matters: the card list and character rows are rebuilt
    /// from scratch first, the counters are redrawn, enemy_pos is captured before any hit can move
    /// the enemy, and CreateEnemy(true) restores the saved enemy before the real-DPS sampler
    /// starts.
    /// </summary>
    public void Init() {
        debug = false;
        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(0);

        // Endless yoyo between full height and 0.99 over one second, a slow breathing effect on
        // the enlarged card picture.
        image_other_scale_chara.transform.DOScaleY(0.99f, 1f).SetLoops(-1, LoopType.Yoyo);

        UpdateOther(true);
        UpdateChara(true);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("bgm_play");
        // With no arguments the coroutine adds zero and skips the wait and pulse, so these two
        // calls only redraw the current balances.
        UpdateGold();
        UpdateDia();

        // Same breathing effect on the enemy; it scales Y only, so the local position captured on
        // the next line is not affected.
        image_enemy.transform.DOScaleY(0.985f, 1f).SetLoops(-1,LoopType.Yoyo);
        enemy_pos = image_enemy.transform.localPosition;

        SingletonMonoBehaviour<PlayManager>.Instance.UpdateTap();

        // first = true makes CreateEnemy read the saved HP and enemy number instead of rolling a
        // new enemy.
        CreateEnemy(true);

        StartCoroutine(RealDpsCoroutine());
    }

    /// <summary>
    /// Runs for the life of the component: every second it shows the sum of damage dealt, copies
    /// it, then clears it. Example: hits of 100, 250 and 50 within one second show 400, and the
    /// next second starts again from zero.
    /// </summary>
    private IEnumerator RealDpsCoroutine() {
        WaitForSeconds wait = new WaitForSeconds(1.0f);
        while (true) {
            text_real_dps.SetText(real_dps, "実DPS：");
            real_dps_twitter = real_dps;
            real_dps = 0;
            yield return wait;
        }
    }

    public void SetGameType(eGameType val) {
        game_type = val;
    }

    public GameObject GetCanvas() {
        return canvas;
    }

    public GameObject GetFWCanvas() {
        return fw_canvas;
    }

    public GameObject GetFRCanvas() {
        return fr_canvas;
    }

    /// <summary>
    /// Boss defeat sequence started by DamageEnemy. gold is the coin value read before the kill and
    /// is used for every coin in the sequence. The first burst is shared; boss = true (floor
    /// divisible by 100) adds a second burst, a four-second fade with a coin shower and larger
    /// rewards, while false goes straight to smaller rewards. Both branches roll a card drop,
    /// advance the floor, queue CreateEnemy and hide their magic circle, and the characters are
    /// resumed at the end.
    /// </summary>
    private IEnumerator DamageEnemyCoroutine(bool boss, BigInteger gold) {
        // GAME_STOP instead of the GAME_READY set by the caller also makes EnemyAttackCoroutine
        // exit at its next check, so no bullets fire during the sequence.
        SetGameType(eGameType.GAME_STOP);

        // Characters are paused for the whole sequence and resumed on the last line of this
        // coroutine.
        SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor(true);

        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_break");
        image_enemy.transform.DOShakePosition(0.5f, 20f);
        image_bg.DOFade(0.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
        Prefab._2D_PickItem_01.GetInstance(new Vector2(-1.5f + Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)), 2.0f);
        for (int i = 0; i < 10; i++) {
            Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValue(gold);
        }
        // Pause so the first burst finishes before the second part begins.
        yield return new WaitForSeconds(1.2f);

        if (boss) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_break");
            image_enemy.transform.DOShakePosition(0.5f, 20f);
            image_bg.DOFade(0.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
            Prefab._2D_PickItem_01.GetInstance(new Vector2(-1.5f + Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f)), 2.0f);
            for (int i = 0; i < 10; i++) {
                Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValue(gold);
            }
            yield return new WaitForSeconds(1.5f);

            // The shake and both fades last 4 s, matching the 40-step coin loop below at 0.1 s per
            // step.
            image_enemy.transform.DOShakePosition(4.0f, 12f, 30);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_gogogo");
            image_enemy.DOFade(0.0f, 4.0f).SetEase(Ease.InQuad);
            canvas_group_enemy_hp.DOFade(0.0f, 4.0f).SetEase(Ease.InQuad);
            GameObject fire_ins = Prefab.Firework_02.GetInstance(Vector2.zero, 4.0f);
            fire_ins.transform.rotation = Quaternion.Euler(-90, 0, 0);
            GameObject ray_ins = Prefab.God_ray_03.GetInstance(new Vector2(1.2f, -0.5f), 5.0f);
            ray_ins.transform.rotation = Quaternion.Euler(60, 50, 0);
            WaitForSeconds wait = new WaitForSeconds(0.1f);
            // 40 steps of 0.1 s; an explosion and sound play when i % 8 == 0, that is at steps 0,
            // 8, 16, 24 and 32, five times in all.
            for (int i = 0; i < 40; i++) {
                Vector3 pos = new Vector2(-1.5f + Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                if (i % 8 == 0) {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_damage");
                    Prefab._2D_AirExplode_03.GetInstance(pos, 2);
                }
                // Shower coins are launched from (0, 10) instead of the default spawn point.
                Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValueAndPosition(gold, new Vector2(0, 10));
                yield return wait;
            }
            Prefab.FreeInstance(fire_ins);
            Prefab.FreeInstance(ray_ins);
            // Forces full transparency in case the 4 s fade has not quite reached zero.
            image_enemy.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_break");
            Prefab.Energy10.GetInstance(new Vector2(-1.5f, 0), 3.0f);
            Prefab._2D_PickItem_01.GetInstance(new Vector2(-1.5f, 0f), 3.0f);
            // Bigger reward than the divisible-by-10 branch: a coin count from the 30 to 50 range
            // plus three guaranteed dia and two more GetRandom(1, 10) rolls for one dia each.
            int num = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(30, 50);
            for (int i = 0; i < num; i++) {
                Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValue(gold);
            }

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_out");
            Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 10)) {
                Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            }
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 10)) {
                Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            }

            // up = true halves the bound used by AddEnemy's drop roll for this kill.
            AddEnemy(true);

            // The floor is advanced before the delayed CreateEnemy runs, so the new enemy is built
            // for the next floor; the DelayedCall runs on unscaled time.
            SingletonMonoBehaviour<DataManager>.Instance.AddFloor(1);
            DOVirtual.DelayedCall(0.4f, () => {
                CreateEnemy();
            }, true);

            // The background fades out, its sprite is swapped while invisible for 0.2 s, then it
            // fades back in, so the swap is not seen.
            image_bg.DOFade(0.0f, 0.2f);
            yield return new WaitForSeconds(0.2f);
            image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(0);
            image_bg.DOFade(1.0f, 0.2f);

            // Hides the circle that CreateEnemy showed for this floor.
            magic_circle[0].SetActive(false);
        } else {
            image_bg.DOFade(0.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
            image_enemy.SpreadPivot0(2.0f, 0.3f);
            image_enemy.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_break");
            Prefab.Energy10.GetInstance(new Vector2(-1.5f, 0), 3.0f);
            Prefab._2D_PickItem_01.GetInstance(new Vector2(-1.5f, 0f), 3.0f);
            // Divisible-by-10 rewards: a coin count from the 10 to 20 range, one guaranteed dia
            // and two GetRandom(1, 10) rolls for one more each.
            int num = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(10, 20);
            for (int i = 0; i < num; i++) {
                Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValue(gold);
            }

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_out");
            Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 10)) {
                Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            }
            if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 10)) {
                Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
            }

            AddEnemy();

            // The HP gauge fades here, while the 100-floor branch faded it during its 4 s
            // sequence.
            canvas_group_enemy_hp.DOFade(0, 0.2f);
            SingletonMonoBehaviour<DataManager>.Instance.AddFloor(1);
            DOVirtual.DelayedCall(0.4f, () => {
                CreateEnemy();
            }, true);

            magic_circle[1].SetActive(false);
        }

        SingletonMonoBehaviour<CharactorManager>.Instance.StopCharactor(false);
    }

    /// <summary>
    /// Entry point for all damage. It does nothing outside GAME_PLAY, adds to real_dps, optionally
    /// shows a damage number, starts a hit recoil and flash, then applies the damage through
    /// EnemyManager. On a kill, floors divisible by 100 or 10 hand over to DamageEnemyCoroutine,
    /// while other floors pay out and spawn the next enemy at once; a hit that does not kill drops
    /// one coin at pos. The HP slider and trailing bar are updated in every case.
    /// </summary>
    public void DamageEnemy(BigInteger val, Vector2 pos = new Vector2(), bool cri = false, bool tap = false, int font = 0) {
        if (game_type != eGameType.GAME_PLAY) {
            return;
        }
        real_dps += val;

        // The popup appears only when GetEffectDamage() returns 1; the damage itself is applied
        // either way.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectDamage() == 1) {
            GameObject ins;
            if(cri) {
                ins = Prefab.TextYellow.GetInstance(Vector2.zero, 0.8f);
            } else {
                ins = Prefab.TextWhite.GetInstance(Vector2.zero, 0.8f);
            }
            // Parented with worldPositionStays false, then placed at the world position of the
            // hit.
            ins.transform.SetParent(canvas.transform, false);
            ins.transform.position = new Vector2(pos.x, pos.y);
            TextMeshProUGUI text = ins.GetComponent<TextMeshProUGUI>();
            // Font size rule: an explicit font wins, taps stay at 60, other damage adds
            // GetFontSize(val). Example: font 0, tap false and GetFontSize returning 20 give 80.
            int fontsize = 60;
            if(font != 0) {
                fontsize = font;
            } else if(!tap) {
                fontsize += SingletonMonoBehaviour<CharactorManager>.Instance.GetFontSize(val);
            }
            text.SetText(val, fontsize);
            // The branches are checked in this order, so a critical tap uses ScaleUp and never
            // MoveJump.
            if (cri) {
                text.ScaleUp(Color.red);
            } else if(tap) {
                text.MoveJump(new Color(0.2f, 0.2f, 0.2f, 1.0f));
            } else {
                text.MoveUp(Color.red);
            }
        }

        // Kill(false) stops the old recoil without completing it, so its OnComplete does not run;
        // the next line puts the x back instead.
        if (enemy_tween != null) {
            enemy_tween.Kill(false);
        }

        // Snapping back before the relative move keeps repeated hits from pushing the enemy
        // further left each time.
        image_enemy.transform.SetLocalPosX(enemy_pos.x);

        color_change._ValueBrightness = 1.5f;
        // Relative move of 0.05 to 0.2 world units to the left over 0.1 s; its completion restores
        // the position and brightness.
        enemy_tween = image_enemy.transform.DOMoveX(Random.Range(-0.2f, -0.05f), (0.1f)).SetRelative(true).OnComplete(() => {
            EnemyDamageEnd();
        });

        SingletonMonoBehaviour<EnemyManager>.Instance.Damage(val);
        // Read once before the HP branch, so the same per-coin value goes to the kill payout and,
        // for bosses, to the whole defeat coroutine.
        BigInteger gold = SingletonMonoBehaviour<DataManager>.Instance.GetGetGold();
        // The test is <= 0 so overkill damage that drives HP negative still counts as a kill; the
        // display is pinned to 0.
        if (SingletonMonoBehaviour<EnemyManager>.Instance.GetHp() <= 0) {
            text_enemy_hp.SetText(0);
            // GAME_READY blocks further damage until CreateEnemy's delayed SetGameType(GAME_PLAY),
            // so an enemy cannot be killed twice.
            SetGameType(eGameType.GAME_READY);
            // The floor is still the defeated one here. Divisible by 100 is tested first because
            // such floors also divide by 10. Example: 200 runs the big sequence, 30 the smaller
            // one, 37 the normal payout.
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 100 == 0) {
                enemy_damage_coroutine = StartCoroutine(DamageEnemyCoroutine(true, gold));
            } else if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 10 == 0) {
                enemy_damage_coroutine = StartCoroutine(DamageEnemyCoroutine(false, gold));
            } else {
                // Normal kill: a coin count from the 5 to 10 range, a GetRandom(1, 30) roll for
                // one dia, then the floor advances and the next enemy appears after 0.2 s.
                int num = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(5, 10);
                for (int i = 0; i < num; i++) {
                    Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValue(gold);
                }
                if(SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 30)) {
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_out");
                    Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValue(1);
                }
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_enemy_break");
                Prefab.Energy10.GetInstance(new Vector2(-1.5f, 0), 3.0f);

                image_enemy.SpreadPivot0(2.0f, 0.3f);
                image_enemy.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                canvas_group_enemy_hp.DOFade(0, 0.2f);
                SingletonMonoBehaviour<DataManager>.Instance.AddFloor(1);
                DOVirtual.DelayedCall(0.2f, () => {
                    CreateEnemy();
                });
            }
        } else {
            // A hit that does not kill still pays one coin, launched from the hit position.
            Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValueAndPosition(gold, pos);
            text_enemy_hp.SetText(SingletonMonoBehaviour<EnemyManager>.Instance.GetHp());
        }
        // The HP ratio is computed in float. Example: HP 250 of 1000 gives 0.25; after a kill HP
        // is at most zero, so the slider shows empty or less.
        slider_enemy_hp.value = (float)SingletonMonoBehaviour<EnemyManager>.Instance.GetHp() / (float)SingletonMonoBehaviour<EnemyManager>.Instance.GetMaxHp();
        
        if (tween_enemy_hp != null) {
            tween_enemy_hp.Kill(false);
        }
        // The back bar catches up to the slider over 0.5 s, leaving the lost HP visible for a
        // moment.
        tween_enemy_hp = enemy_hp_back_transform.DOScaleX(slider_enemy_hp.value, 0.5f);
    }

    /// <summary>
    /// Completion of the hit recoil: snaps the enemy back to its resting x and clears the hit
    /// flash.
    /// </summary>
    private void EnemyDamageEnd() {
        image_enemy.transform.SetLocalPosX(enemy_pos.x);
        color_change._ValueBrightness = 1.0f;
    }

    /// <summary>
    /// Rolls for a card drop after a kill. The bound is the collected card count plus 3, capped at
    /// 10, and halved by integer division for a 100-floor boss. Example: 2 cards give 5, or 2 for
    /// the big boss; 9 or more cards give 10, or 5. A success opens the popup for the defeated
    /// enemy and refreshes the card list if that tab is open.
    /// </summary>
    private void AddEnemy(bool up = false) {
        int cnt = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount();
        cnt += 3;
        cnt = Mathf.Min(cnt, 10);
        if(up) {
            cnt /= 2;
        }
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, cnt)) {
            if (other_get != null && other_get.activeSelf) {
                other_get.GetComponent<ScriptOtherGet>().OnClose();
            }
            other_get = Prefab.OtherGet.GetInstance();
            // image_enemy still shows the defeated enemy here, because the next enemy is only
            // created by a delayed call.
            other_get.GetComponent<ScriptOtherGet>().SetData(image_enemy.sprite, false);

            if (canvas_group_other.alpha == 1) {
                UpdateOther();
            }
        }
    }

    /// <summary>
    /// Builds the enemy for the current floor. GAME_PLAY returns after 0.2 s, EnemyManager is
    /// loaded for the floor, and on first the saved HP replaces the fresh value. Floors divisible
    /// by 10 take the boss path with name, rarity, warning banners and EnemyAttack; other floors
    /// take the plain path with a shadow. The HP display is reset without animation, and tensei
    /// only changes the flag sent to SetCreateEnemy.
    /// </summary>
    public void CreateEnemy(bool first = false, bool tensei = false) {
        DOVirtual.DelayedCall(0.2f, () => {
            SetGameType(eGameType.GAME_PLAY);
        }, true);

        Prefab.Heal3.GetInstance(new Vector3(-1.5f, -1.2f, 0), 3.0f);

        image_floor.Spread(1.5f, 0.5f);
        text_floor.text = SingletonMonoBehaviour<DataManager>.Instance.GetFloor().ToString();

        SingletonMonoBehaviour<EnemyManager>.Instance.SetData(SingletonMonoBehaviour<DataManager>.Instance.GetFloor());

        if (first) {
            // Parse throws if the stored text is not an integer; a stored value of 0 or less keeps
            // the HP that SetData gave.
            BigInteger hp = BigInteger.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetString("ENEMYHP"));
            if (hp > 0) {
                SingletonMonoBehaviour<EnemyManager>.Instance.SetHp(hp);
            }
        }

        image_enemy.transform.DOScaleFromToX(0.0f, 1.0f, 0.2f, 0.0f);
        image_enemy.DOFade(1.0f, 0.2f);
        canvas_group_enemy_hp.DOFade(1.0f, 0.2f);

        // Boss floors. With first the saved enemy number from "ENEMYNO" is used; otherwise -1 is
        // passed to GetBoss.
        if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 10 == 0) {
            if(first) {
                ScriptOther data = SingletonMonoBehaviour<EnemyManager>.Instance.GetBoss(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("ENEMYNO"));
                image_enemy.sprite = data.GetSprite();
                image_enemy_rare.sprite = data.GetRare();
                text_enemy_rare.text = data.GetRareString();
            } else {
                ScriptOther data = SingletonMonoBehaviour<EnemyManager>.Instance.GetBoss(-1);
                image_enemy.sprite = data.GetSprite();
                image_enemy_rare.sprite = data.GetRare();
                text_enemy_rare.text = data.GetRareString();
            }
            image_enemy_rare.gameObject.SetActive(true);
            image_enemy_name.gameObject.SetActive(true);
            // The boss name shown on screen is the sprite asset's name.
            text_enemy_name.text = image_enemy.sprite.name;
            
            // Scales to a fixed height of 600 while keeping the aspect ratio. Example: an 800 by
            // 400 texture (width by height) becomes 1200 by 600; a 400 by 800 texture becomes 300
            // by 600.
            float width = image_enemy.sprite.texture.width;
            float height = image_enemy.sprite.texture.height;
            width *= 600 / height;
            height = 600;
            image_enemy.rectTransform.sizeDelta = new Vector2(width, height);

            // Bosses have no ground shadow; normal enemies set it back to 0.5 below.
            image_enemy_shadow.SetAlpha(0.0f);

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_warning", 0.05f);
            group_warning1.gameObject.SetActive(true);
            // 100-floor boss: red DANGER banners plus a close-up of the boss sprite that zooms in
            // from 4x, settles near 1x, and at 1.8 s squashes its text, grows and fades out before
            // it is deactivated.
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 100 == 0) {
                image_warning1.color = Color.red;
                text_warning1.text = "DANGER　DANGER　DANGER　DANGER　DANGER";
                group_warning3.gameObject.SetActive(true);
                group_warning3.transform.localScale = Vector2.one;
                warning_enemy.sprite = image_enemy.sprite;
                group_warning3.alpha = 1.0f;
                warning_enemy.DoFadeFromTo(0, 1.0f, 1.0f);
                warning_enemy.transform.localScale = new Vector2(4, 4);
                warning_enemy.transform.DOScale(new Vector2(1.05f, 1.05f), 0.3f).OnComplete(()=> {
                    warning_enemy.transform.DOScale(new Vector2(1.0f, 1.0f), 1.5f);
                });

                text_warning3.transform.DOScaleFromTo(4.0f, 1.0f, 0.2f, 0.0f).OnComplete(()=> {
                    text_warning3.transform.DOShakePosition(1.8f, 30f, 100).SetEase(Ease.Linear);
                });
                // These three tweens are all delayed 1.8 s so the close-up ends together, just as
                // the 1.8 s text shake ends.
                text_warning3.transform.DOScale(new Vector2(5.0f, 0.0f), 0.1f).SetDelay(1.8f);
                group_warning3.transform.DOScale(1.3f, 0.1f).SetDelay(1.8f);
                group_warning3.DOFade(0.0f, 0.2f).SetDelay(1.8f).OnComplete(()=> {
                    group_warning3.gameObject.SetActive(false);
                });
                magic_circle[0].gameObject.SetActive(true);

                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_warning2", 0.05f);
            } else {
                image_warning1.color = Color.yellow;
                text_warning1.text = "WARNING　WARNING　WARNING　WARNING　WARNING";
                magic_circle[1].gameObject.SetActive(true);
            }
            // Fading from 0 to 0.6 in four 0.5 s yoyo loops lasts 2 s, the same time as the slide,
            // and the banner is turned off when the slide completes.
            group_warning1.alpha = 0;
            group_warning1.DOFade(0.6f, 0.5f).SetLoops(4, LoopType.Yoyo);
            group_warning1.transform.DOLocalMoveFromToX(-300, 300, 2f).SetEase(Ease.Linear).OnComplete(() => {
                group_warning1.gameObject.SetActive(false);
            });

            // A second banner crosses the other way, from +300 to -300, with the same colour and
            // timing rules.
            group_warning2.gameObject.SetActive(true);
            if (SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % 100 == 0) {
                image_warning2.color = Color.red;
                text_warning2.text = "DANGER　DANGER　DANGER　DANGER　DANGER";
            } else {
                image_warning2.color = Color.yellow;
                text_warning2.text = "WARNING　WARNING　WARNING　WARNING　WARNING";
            }
            group_warning2.alpha = 0;
            group_warning2.DOFade(0.6f, 0.5f).SetLoops(4, LoopType.Yoyo);
            group_warning2.transform.DOLocalMoveFromToX(300, -300, 2f).SetEase(Ease.Linear).OnComplete(() => {
                group_warning2.gameObject.SetActive(false);
            });

            // A new attack loop starts for every boss created; it keeps the floor number and stops
            // once the floor changes.
            EnemyAttack();
        }
        else {
            image_enemy_rare.gameObject.SetActive(false);
            image_enemy_name.gameObject.SetActive(false);
            text_enemy_name.text = "";
            if (first) {
                image_enemy.sprite = SingletonMonoBehaviour<EnemyManager>.Instance.GetSprite(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("ENEMYNO"));
            } else {
                image_enemy.sprite = SingletonMonoBehaviour<EnemyManager>.Instance.GetSprite(-1);
            }

            // Normal enemies are scaled to a height of 500, and their shadow is set to 90% of that
            // width.
            float width = image_enemy.sprite.texture.width;
            float height = image_enemy.sprite.texture.height;
            width *= 500 / height;
            height = 500;
            image_enemy.rectTransform.sizeDelta = new Vector2(width, height);

            image_enemy_shadow.SetAlpha(0.5f);
            image_enemy_shadow.rectTransform.sizeDelta = new Vector2(width * 0.9f, image_enemy_shadow.rectTransform.sizeDelta.y);
        }

        text_enemy_hp.SetText(SingletonMonoBehaviour<EnemyManager>.Instance.GetHp());
        slider_enemy_hp.value = (float)SingletonMonoBehaviour<EnemyManager>.Instance.GetHp() / (float)SingletonMonoBehaviour<EnemyManager>.Instance.GetMaxHp();
        if (tween_enemy_hp != null) {
            tween_enemy_hp.Kill(false);
        }
        // The back bar snaps straight to the new ratio because the trailing tween was just killed.
        enemy_hp_back_transform.localScale = new Vector2(slider_enemy_hp.value, 1.0f);

        // Passes true only when the enemy comes from normal progression, not from a restore at
        // startup or a rebirth.
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCreateEnemy((!first && !tensei));
    }

    /// <summary>
    /// Captures the current floor so the coroutine can tell when this boss has been replaced.
    /// </summary>
    public void EnemyAttack() {
        StartCoroutine(EnemyAttackCoroutine(SingletonMonoBehaviour<DataManager>.Instance.GetFloor()));
    }

    /// <summary>
    /// Boss attack loop. Every 10 s it plays a charge-up with a faded, doubled copy of the enemy
    /// sprite, waits 1.5 s, picks a bullet colour and fires one random pattern. It ends when the
    /// floor no longer matches or the game is in GAME_STOP, checked both after the wait and again
    /// before firing.
    /// </summary>
    private IEnumerator EnemyAttackCoroutine(int floor) {
        while (true) {
            yield return new WaitForSeconds(10.0f);
            // AddFloor on a kill changes the floor, so this ends the loop for the defeated boss.
            if (floor != SingletonMonoBehaviour<DataManager>.Instance.GetFloor() || game_type == eGameType.GAME_STOP) {
                yield break;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_charge");
            Prefab.charge1.GetInstance(new Vector2(-1.2f, 0.5f), 2.0f);
            // Pooled copy of the enemy sprite used for the charge-up; it is parented beside the
            // enemy and freed once its fade-out completes.
            UnityEngine.UI.Image img = Prefab.ImageEnemy.GetInstance().GetComponent<UnityEngine.UI.Image>();
            img.sprite = image_enemy.sprite;
            img.transform.SetParent(image_enemy.transform.parent.transform, false);
            img.transform.localScale = new Vector2(2, 2);
            img.DoFadeFromTo(0, 0.5f, 0.5f);
            img.transform.SetPosX(-2f);
            img.transform.DOLocalMoveFromToY(-300, -500, 2.0f);

            yield return new WaitForSeconds(1.5f);
            img.DOFade(0, 0.5f).OnComplete(() => {
                Prefab.FreeInstance(img.gameObject);
            });

            bullet_color = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 3);

            if (floor != SingletonMonoBehaviour<DataManager>.Instance.GetFloor() || game_type == eGameType.GAME_STOP) {
                yield break;
            }
            // The pattern index selects one of the cases below; floors divisible by 100 get a
            // harder variant in most cases.
            int type = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 7);
            switch (type) {
                case 0:
                    // Ring of 12 bullets at 30 degree steps, each moving 7 units over 2 s. The
                    // 100-floor ring adds 12 more delayed 0.5 s at i*30+15 degrees, which is 375
                    // to 705, the same as 15 to 345 degrees between the first ring.
                    for (int i = 0; i < 12; i++) {
                        float index = i * 30f;
                        float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                        float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                        Bullet(default, x, y, 2);
                    }
                    if(floor % 100 == 0) {
                        for (int i = 12; i < 24; i++) {
                            float index = i * 30f + 15f;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, 0.5f);
                        }
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot");
                    break;
                case 1:
                    for (int i = 0; i < 12; i++) {
                        // Random angles of -90 + 7k for the k returned by GetRandomRange(1, 24);
                        // example: k = 1 gives -83 degrees and k = 23 gives 71. Shots and sounds
                        // are spaced 0.1 s apart.
                        float index = -90 + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 24) * 7;
                        float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                        float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                        Bullet(default, x, y, 2, i * 0.1f);
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i*0.1f);
                    }
                    if (floor % 100 == 0) {
                        for (int i = 12; i < 24; i++) {
                            float index = -90 + SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(1, 24) * 7;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 2:
                    // Sweep down: 9 shots from 10 to -70 degrees; the 100-floor version fires 12
                    // from 90 to -20 degrees, 0.1 s apart.
                    if (floor % 100 != 0) {
                        for (int i = 0; i < 9; i++) {
                            float index = 10 - i * 10;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                        }
                    } else {
                        for (int i = 0; i < 12; i++) {
                            float index = 90 - i * 10;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 3:
                    // Sweep up: 9 shots from 10 to 90 degrees; the 100-floor version fires 12 from
                    // -70 to 40 degrees.
                    if (floor % 100 != 0) {
                        for (int i = 0; i < 9; i++) {
                            float index = 10 + i * 10;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                        }
                    } else {
                        for (int i = 0; i < 12; i++) {
                            float index = -70 + i * 10;
                            float x = Mathf.Cos(Mathf.Deg2Rad * index) * 7f;
                            float y = Mathf.Sin(Mathf.Deg2Rad * index) * 7f;
                            Bullet(default, x, y, 2, i * 0.1f);
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                        }
                    }
                    break;
                case 4:
                    // Rain pattern: num picks the x band where bullets fall, and the 100-floor
                    // version forces the widest band and doubles the shots from 8 to 16. Each step
                    // fires one bullet straight up and, 1.5 s later, one that falls 12 units from
                    // y = 6 in the chosen band.
                    int num = SingletonMonoBehaviour<CommonManager>.Instance.GetRandomRange(0, 2);
                    float delay = 8;
                    if(floor % 100 == 0) {
                        num = 2;
                        delay *= 2;
                    }
                    for (int i = 0; i < delay; i++) {
                        Bullet(default, 0, 6, 0.5f, i * 0.1f);
                        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);

                        float x;
                        switch (num) {
                            case 0:
                                x = Random.Range(-0.5f, 1.5f);
                                break;
                            case 1:
                                x = Random.Range(1.2f, 3.2f);
                                break;
                            case 2:
                                x = Random.Range(-0.5f, 3.2f);
                                break;
                            default:
                                x = 0f;
                                break;
                        }
                        float y = 6f;
                        Bullet(new Vector2(x, 6), 0, -12, 1.5f, 1.5f + i * 0.1f);
                    }

                    break;
                case 5:
                    for (int i = 0; i < 12; i++) {
                        // Twelve orbiting bullets, one per 30 degrees; index i becomes the
                        // starting angle inside BulletRotate.
                        StartCoroutine(BulletRotate(i, floor % 100 == 0));
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot");
                    break;
                case 6:
                    // Zigzag volley whose direction comes from a GetRandom(1, 2) roll; the
                    // 100-floor version adds a mirrored second volley.
                    bool reverse = false;
                    if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(1, 2)) {
                        reverse = true;
                    }
                    StartCoroutine(BulletBounce(reverse));
                    if(floor % 100 == 0) {
                        StartCoroutine(BulletBounce(!reverse));
                    }
                    break;
                case 7:
                    // Line of 10 bullets (20 on a 100-floor) that fan out to random heights, wait
                    // 0.5 s plus a 0.05 s step each, then fly to world x = 5 at the same y value.
                    float count = 10;
                    if (floor % 100 == 0) {
                        count *= 2;
                    }
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot");
                    for (int i = 0; i < count; i++) {
                        float x = -1.2f;
                        float y = Random.Range(-2.5f, 4.0f);
                        float delay2 = (i * 0.05f);
                        GameObject ins = CreateBullet();
                        ins.transform.DOMove(new Vector2(x, y), 0.5f).SetRelative(true).OnComplete(() => {
                            ins.transform.DOMove(new Vector2(5, y), 0.5f).SetDelay(0.5f + delay2).OnComplete(() => {
                                Prefab.FreeInstance(ins.gameObject);
                            });
                        });
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Five bullets 0.1 s apart, each following the same relative four-point zigzag over 2.5 s with
    /// a step dx rolled once for the volley. up starts with the high point; otherwise it starts
    /// low. Each bullet is freed when its path completes.
    /// </summary>
    private IEnumerator BulletBounce(bool up = true) {
        if (up) {
            float dx = Random.Range(0.9f, 1.1f);
            for (int i = 0; i < 5; i++) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot");
                GameObject ins = CreateBullet();
                ins.transform.position = new Vector2(-1.2f, 0.5f);
                Vector3[] path = {
                    new Vector3(dx, 4.8f),
                    new Vector3(dx*2, -4f),
                    new Vector3(dx*3, 6.8f),
                    new Vector3(dx*4, -6f)
                };
                ins.transform.DOPath(path, 2.5f, PathType.Linear, PathMode.Full3D, 10).SetRelative(true).SetEase(Ease.Linear)
                    .OnComplete(() => {
                        Prefab.FreeInstance(ins.gameObject);
                    });
                yield return new WaitForSeconds(0.1f);
            }
        } else {
            float dx = Random.Range(0.9f, 1.1f);
            for (int i = 0; i < 5; i++) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_shot", i * 0.1f);
                GameObject ins = CreateBullet();
                ins.transform.position = new Vector2(-1.2f, 0.5f);
                Vector3[] path = {
                    new Vector3(dx, -4f),
                    new Vector3(dx*2, 4.8f),
                    new Vector3(dx*3, -4f),
                    new Vector3(dx*4, 6.8f)
                };
                ins.transform.DOPath(path, 2.5f, PathType.Linear, PathMode.Full3D, 10).SetRelative(true).SetEase(Ease.Linear)
                    .OnComplete(() => {
                        Prefab.FreeInstance(ins.gameObject);
                    });
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    /// <summary>
    /// One orbiting bullet. It moves 1.8 units out at index*30 degrees, waits 0.5 s, then orbits
    /// the origin (-1.2, 0.5) at 300 degrees per second for 3 s, 900 degrees or 2.5 turns. After
    /// that it flies 8 units right on a 100-floor, or returns to the centre, and is then freed.
    /// </summary>
    private IEnumerator BulletRotate(float index, bool boss100 = false) {
        float cubeAngle = 300.0f;
        GameObject ins = CreateBullet();
        ins.transform.position = new Vector2(-1.2f, 0.5f);
        float add_index = index * 30;

        float x = Mathf.Cos(Mathf.Deg2Rad * add_index) * 1.8f;
        float y = Mathf.Sin(Mathf.Deg2Rad * add_index) * 1.8f;
        ins.transform.DOMove(new Vector2(x, y), 0.2f).SetRelative(true);

        yield return new WaitForSeconds(0.5f);

        float start_time = 3;
        while (start_time > 0) {
            start_time -= Time.deltaTime;
            ins.transform.RotateAround(new Vector3(-1.2f, 0.5f, 0), new Vector3(0, 0, 1), cubeAngle * Time.deltaTime);
            yield return null;
        }
        if (boss100) {
            ins.transform.DOMoveX(8.0f, 1.0f).SetRelative(true).OnComplete(() => {
                Prefab.FreeInstance(ins);
            });
        } else {
            ins.transform.DOMove(new Vector2(-1.2f, 0.5f), 0.2f).OnComplete(() => {
                Prefab.FreeInstance(ins);
            });
        }
    }

    /// <summary>
    /// Schedules one straight bullet; a default pos means it starts from the enemy origin.
    /// </summary>
    private void Bullet(Vector2 pos = new Vector2(), float x = 0, float y = 0, float time = 2, float delay = 0) {
        StartCoroutine(BulletCoroutine(pos, x, y, time, delay));
    }

    private IEnumerator BulletCoroutine(Vector2 pos = new Vector2(), float x = 0, float y = 0, float time = 2, float delay = 0) {
        if (delay != 0) {
            yield return new WaitForSeconds(delay);
        }
        // A zero vector means no position was given, so a bullet cannot be started at exactly the
        // world origin.
        if (pos == new Vector2()) {
            pos = new Vector2(-1.2f, 0.5f);
        }
        GameObject ins = CreateBullet();
        ins.transform.position = pos;
        // Moves by (x, y) relative to the start over time seconds, then goes back to the pool.
        ins.transform.DOMove(new Vector2(x, y), time).SetRelative(true).OnComplete(() => {
            Prefab.FreeInstance(ins);
        });
    }

    /// <summary>
    /// Takes a pooled bullet, colours it with the current bullet_color, puts it last under the fw
    /// canvas so it draws on top, and places it at the enemy origin (-1.2, 0.5) that every pattern
    /// uses.
    /// </summary>
    private GameObject CreateBullet() {
        GameObject ins = Prefab.Bullet.GetInstance();
        ins.GetComponent<ScriptBullet>().SetColor(bullet_color);
        ins.transform.SetParent(SingletonMonoBehaviour<PlayManager>.Instance.GetFWCanvas().transform, false);
        ins.transform.SetAsLastSibling();
        ins.transform.position = new Vector2(-1.2f, 0.5f);
        return ins;
    }

    /// <summary>
    /// Moves the floor up to the next multiple of val. Example: floor 37 and val 10 give per 7, so
    /// 3 is added to reach 40; a floor already at 40 has per 0 and moves to 50.
    /// </summary>
    public void OnDebugFloor(int val) {
        if (!debug) {
            return;
        }
        int per = SingletonMonoBehaviour<DataManager>.Instance.GetFloor() % val;
        SingletonMonoBehaviour<DataManager>.Instance.AddFloor(val - per);

        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(0);
        CreateEnemy();
    }

    public void OnDebugGold() {
        if (!debug) {
            return;
        }
        // Multiplies gold by 10 by adding nine times the balance; example: 500 becomes 5000.
        SingletonMonoBehaviour<DataManager>.Instance.AddGold((SingletonMonoBehaviour<DataManager>.Instance.GetGold() * 10) - SingletonMonoBehaviour<DataManager>.Instance.GetGold());
        UpdateGold();
    }

    public void OnDebugDia() {
        if (!debug) {
            return;
        }
        SingletonMonoBehaviour<DataManager>.Instance.AddDia(1000);
        UpdateDia();
    }

    public void OnDebugSkill() {
        SingletonMonoBehaviour<SkillManager>.Instance.SkillButtonReset();
    }

    public void OnDebugReset() {
        if (!debug) {
            return;
        }
        // Runs the rebirth reset first, then clears the stored and in-memory data and the skills.
        TenseiStart();
        SingletonMonoBehaviour<DataBaseManager>.Instance.Reset();
        SingletonMonoBehaviour<DataManager>.Instance.Init();
        SingletonMonoBehaviour<SkillManager>.Instance.SkillReset();
    }

    public void OnDebugChara(int val) {
        if (!debug) {
            return;
        }
        SingletonMonoBehaviour<CharactorManager>.Instance.OnDebug(val);
    }

    /// <summary>
    /// Redraws the gold text only; the overload below also adds an amount, optionally after a
    /// delay.
    /// </summary>
    public void UpdateGold() {
        StartCoroutine(UpdateGoldCoroutine());
    }

    public void UpdateGold(BigInteger val, float time = 0.0f) {
        StartCoroutine(UpdateGoldCoroutine(val, time));
    }

    /// <summary>
    /// With time 0 nothing is yielded, so the gold is added and shown straight away inside
    /// StartCoroutine. With a delay, the wait runs first, then the icon pulses and an effect plays
    /// if GetEffectCoin() returns 1, and only then is the amount added.
    /// </summary>
    private IEnumerator UpdateGoldCoroutine(BigInteger val = new BigInteger(), float time = 0.0f) {
        if (time != 0.0f) {
            yield return new WaitForSeconds(time);
            if (gold_tween != null) {
                gold_tween.Kill(false);
            }
            // The scale is reset to 1 before the 1.2 pulse (two 0.1 s yoyo loops), so an
            // interrupted pulse does not leave the icon enlarged.
            image_gold.transform.localScale = Vector2.one;
            gold_tween = image_gold.transform.DOScale(1.2f, (0.1f)).SetLoops(2, LoopType.Yoyo);
            if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1) {
                Prefab.Energy5.GetInstance(image_gold.transform.position, 0.2f);
            }
        }

        SingletonMonoBehaviour<DataManager>.Instance.AddGold(val);
        text_gold.SetTextGold(SingletonMonoBehaviour<DataManager>.Instance.GetGold());
    }

    public void UpdateDia(int val = 0, float time = 0.0f) {
        StartCoroutine(UpdateDiaCoroutine(val, time));
    }

    /// <summary>
    /// Same flow as the gold version; a negative val spends dia, as OnGachaStart does.
    /// </summary>
    private IEnumerator UpdateDiaCoroutine(int val = 0, float time = 0.0f) {
        if (time != 0.0f) {
            yield return new WaitForSeconds(time);
            if (dia_tween != null) {
                dia_tween.Kill(false);
            }
            image_dia.transform.localScale = Vector2.one;
            dia_tween = image_dia.transform.DOScale(1.2f, (0.1f)).SetLoops(2, LoopType.Yoyo);
            if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectCoin() == 1) {
                Prefab.Energy7.GetInstance(image_dia.transform.position, 1.0f);
            }
        }
        SingletonMonoBehaviour<DataManager>.Instance.AddDia(val);
        text_dia.text = SingletonMonoBehaviour<DataManager>.Instance.GetDia().ToString();
    }

    /// <summary>
    /// The old panel is kept in tmp because status is replaced on the next line before its
    /// slide-out finishes.
    /// </summary>
    public void Status(int no) {
        if (status) {
            GameObject tmp = status;
            status.transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(()=> {
                Destroy(tmp);
            });
        }
        status = Instantiate(Resources.Load<GameObject>("Prefab/Status"));
        status.GetComponent<ScriptStatus>().SetNo(no);
    }

    public void StatusClose() {
        if (status) {
            status.GetComponent<ScriptStatus>().OnClose();
        }
    }

    /// <summary>
    /// Clicking the open tab closes all panels, resets that button, plays the close sound and calls
    /// ShowAd. Any other tab closes the rest, opens the new panel and highlights its button;
    /// tab_type is set after CloseTabAll because that call resets it.
    /// </summary>
    public void OnTab(int val) {
        if(tab_type == val) {
            CloseTabAll();
            footer_list[val].transform.Find("Text").GetComponent<Text>().color = Color.white;
            footer_list[val].transform.DOScale(1, 0.1f);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
            SingletonMonoBehaviour<TimeManager>.Instance.ShowAd();
            return;
        }
        
        CloseTabAll();
        switch (val) {
            case TAB_SKILL:
                OnSkill();
                break;
            case TAB_CHARA:
                OnChara();
                break;
            case TAB_GACHA:
                OnGacha();
                break;
            case TAB_TENSEI:
                OnTensei();
                break;
            case TAB_OTHER:
                OnOther();
                break;
        }
        tab_type = val;
        Text text = footer_list[tab_type].transform.Find("Text").GetComponent<Text>();
        text.color = Color.yellow;
        text.transform.DOScale(1.3f, 0.1f);
        footer_list[tab_type].transform.DOScale(1.1f, 0.1f);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
    }

    /// <summary>
    /// Each panel counts as open only when its alpha is exactly 1. It collapses to zero height over
    /// 0.1 s and its alpha drops to 0 when that tween completes, so during the 0.1 s it still
    /// counts as open for Update and AddEnemy. The matching footer button is reset as well.
    /// </summary>
    public void CloseTabAll() {
        if (canvas_group_skill.alpha == 1) {
            DOTween.To(() => scroll_skill.GetComponent<RectTransform>().sizeDelta, (value) => scroll_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f);
            DOTween.To(() => view_skill.GetComponent<RectTransform>().sizeDelta, (value) => view_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f).OnComplete(()=> {
                canvas_group_skill.alpha = 0;
            });
            Text text = footer_list[0].transform.Find("Text").GetComponent<Text>();
            text.color = Color.white;
            text.transform.DOScale(1, 0.1f);
            footer_list[0].transform.DOScale(1, 0.1f);
        }
        if (canvas_group_chara.alpha == 1) {
            DOTween.To(() => scroll_chara.GetComponent<RectTransform>().sizeDelta, (value) => scroll_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f);
            DOTween.To(() => view_chara.GetComponent<RectTransform>().sizeDelta, (value) => view_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f).OnComplete(() => {
                canvas_group_chara.alpha = 0;
            });
            Text text = footer_list[1].transform.Find("Text").GetComponent<Text>();
            text.color = Color.white;
            text.transform.DOScale(1, 0.1f);
            footer_list[1].transform.DOScale(1, 0.1f);
        }
        if (canvas_group_gacha.alpha == 1) {
            DOTween.To(() => image_gacha.GetComponent<RectTransform>().sizeDelta, (value) => image_gacha.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f).OnComplete(()=> {
                canvas_group_gacha.alpha = 0;
            });
            Text text = footer_list[2].transform.Find("Text").GetComponent<Text>();
            text.color = Color.white;
            text.transform.DOScale(1, 0.1f);
            footer_list[2].transform.DOScale(1, 0.1f);
        }
        if (canvas_group_tensei.alpha == 1) {
            DOTween.To(() => image_tensei.GetComponent<RectTransform>().sizeDelta, (value) => image_tensei.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f).OnComplete(()=> {
                canvas_group_tensei.alpha = 0;
            });
            Text text = footer_list[3].transform.Find("Text").GetComponent<Text>();
            text.color = Color.white;
            text.transform.DOScale(1, 0.1f);
            footer_list[3].transform.DOScale(1, 0.1f);
        }

        if (canvas_group_other.alpha == 1) {
            // Closing the card tab also closes its enlarged card view.
            OnOtherScaleClose();
            DOTween.To(() => image_other.GetComponent<RectTransform>().sizeDelta, (value) => image_other.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 0f), 0.1f).OnComplete(() => {
                canvas_group_other.alpha = 0;
            });
            Text text = footer_list[4].transform.Find("Text").GetComponent<Text>();
            text.color = Color.white;
            text.transform.DOScale(1, 0.1f);
            footer_list[4].transform.DOScale(1, 0.1f);
        }

        tab_type = TAB_NONE;
    }

    /// <summary>
    /// Opens collapsed at height 0, refreshes the skill rows, then OnSkillUpDown(false) animates to
    /// the compact or expanded size already chosen in skill_scale.
    /// </summary>
    public void OnSkill() {
        text_skill_updown.text = "↑";
        canvas_group_skill.alpha = 1;
        scroll_skill.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        view_skill.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill();
        OnSkillUpDown(false);
    }

    /// <summary>
    /// change toggles the stored size first. Compact is 670 for the scroll and 460 for the view,
    /// expanded is 1490 and 1260, both reached over 0.2 s.
    /// </summary>
    public void OnSkillUpDown(bool change = true) {
        if (change) {
            skill_scale = !skill_scale;
        }
        if (!skill_scale) {
            text_skill_updown.text = "↑";
            DOTween.To(() => scroll_skill.GetComponent<RectTransform>().sizeDelta, (value) => scroll_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 670), 0.2f);
            DOTween.To(() => view_skill.GetComponent<RectTransform>().sizeDelta, (value) => view_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 460), 0.2f);
        } else {
            text_skill_updown.text = "↓";
            DOTween.To(() => scroll_skill.GetComponent<RectTransform>().sizeDelta, (value) => scroll_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1490), 0.2f);
            DOTween.To(() => view_skill.GetComponent<RectTransform>().sizeDelta, (value) => view_skill.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1260), 0.2f);
        }
    }

    /// <summary>
    /// GetAtk(0) is the same base tap damage that OnTap deals.
    /// </summary>
    public void UpdateTap() {
        text_tap.SetText(SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0), "タップ：");
    }

    /// <summary>
    /// Same opening pattern as the skill tab, using chara_scale for its size.
    /// </summary>
    public void OnChara() {
        canvas_group_chara.alpha = 1;
        scroll_chara.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        view_chara.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        UpdateChara();
        OnCharaUpDown(false);
    }

    /// <summary>
    /// isSort rebuilds one row per player character. Otherwise each row is refreshed in place.
    /// Either way DPS is recalculated and shown.
    /// </summary>
    public void UpdateChara(bool isSort = false) {
        // Rows are built in GetPlayerList order; CalcDPS runs on every call, so the periodic
        // refresh in Update also recalculates the total DPS.
        if (isSort) {
            // The list is cleared before the children are destroyed so no destroyed row stays
            // referenced.
            chara_list.Clear();
            SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_chara.transform);
            for (int i = 0; i < SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count; i++) {
                ScriptChara data = Instantiate(Resources.Load<ScriptChara>("Prefab/Chara"));
                data.transform.SetParent(content_chara.transform, false);
                data.SetNo(SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList()[i].GetNo());
                chara_list.Add(data);
            }
        } else {
            for (int i = 0; i < chara_list.Count; i++) {
                chara_list[i].UpdateData();
            }
        }
        SingletonMonoBehaviour<CharactorManager>.Instance.CalcDPS();
        text_dps.SetText(SingletonMonoBehaviour<CharactorManager>.Instance.GetDPS(), "全DPS：");
    }

    /// <summary>
    /// Inserts a new row before the first row with a higher number whose GetFavorite() is 0.
    /// Example: rows 3, 8, 12 with no favourites and new number 5 stop at i = 1, between 3 and 8.
    /// If no row matches, i equals the count, and the row stays last both in the list and as the
    /// last child.
    /// </summary>
    public void AddChara(int no) {
        ScriptChara data = Instantiate(Resources.Load<ScriptChara>("Prefab/Chara"));
        data.transform.SetParent(content_chara.transform, false);
        int i;
        for (i = 0; i < chara_list.Count; i++) {
            if (no < chara_list[i].GetNo() && SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerData(chara_list[i].GetNo()).GetFavorite() == 0) {
                data.transform.SetSiblingIndex(i);
                break;
            }
        }
        data.SetNo(no);
        chara_list.Insert(i, data);
    }

    /// <summary>
    /// IsButton(0.2f) returning true means the press is ignored; the button's level-up effect plays
    /// only when AllLevelUp returns true.
    /// </summary>
    public void OnCharaAllLevelUp(Button val) {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.2f)) {
            return;
        }
        if (SingletonMonoBehaviour<CharactorManager>.Instance.AllLevelUp()) {
            val.LevelUp();
        }
    }

    /// <summary>
    /// Same toggle and sizes as OnSkillUpDown, for the character list.
    /// </summary>
    public void OnCharaUpDown(bool change = true) {
        if(change) {
            chara_scale = !chara_scale;
        }
        if (!chara_scale) {
            text_chara_updown.text = "↑";
            DOTween.To(() => scroll_chara.GetComponent<RectTransform>().sizeDelta, (value) => scroll_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 670), 0.2f);
            DOTween.To(() => view_chara.GetComponent<RectTransform>().sizeDelta, (value) => view_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 460), 0.2f);
        } else {
            text_chara_updown.text = "↓";
            DOTween.To(() => scroll_chara.GetComponent<RectTransform>().sizeDelta, (value) => scroll_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1490), 0.2f);
            DOTween.To(() => view_chara.GetComponent<RectTransform>().sizeDelta, (value) => view_chara.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1260), 0.2f);
        }
    }

    /// <summary>
    /// Opens at zero height, refreshes, then expands to 490 over 0.2 s.
    /// </summary>
    public void OnGacha() {
        canvas_group_gacha.alpha = 1;
        image_gacha.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        UpdateGacha();
        DOTween.To(() => image_gacha.GetComponent<RectTransform>().sizeDelta, (value) => image_gacha.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 490), 0.2f);
    }

    /// <summary>
    /// Shows the owned character count over 110 and enables the draw button only when the balance
    /// covers one draw.
    /// </summary>
    private void UpdateGacha() {
        text_gacha_count.text = SingletonMonoBehaviour<CharactorManager>.Instance.GetPlayerList().Count.ToString() + "/" + 110.ToString();
        int dia = USE_GACHA_DIA;
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() >= dia) {
            button_gacha.SetEnable(true);
        } else {
            button_gacha.SetEnable(false);
        }
        text_gacha_dia.text = dia.ToString();
    }

    /// <summary>
    /// IsButton(0.5f) ignores fast repeats, and the balance is checked again here because the
    /// button state is only refreshed every few seconds. An existing result panel slides away
    /// before a new one is made. UpdateDia(-dia) deducts right away, so UpdateGacha sees the new
    /// balance. Example: 25 dia leaves 15 and the button stays on; 15 leaves 5 and it turns off.
    /// </summary>
    public void OnGachaStart() {
        if (SingletonMonoBehaviour<CommonManager>.Instance.IsButton(0.5f)) {
            return;
        }
        int dia = USE_GACHA_DIA;
        if (SingletonMonoBehaviour<DataManager>.Instance.GetDia() < dia) {
            return;
        }
        if (gacha) {
            GameObject tmp = gacha;
            gacha.transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(()=> {
                Destroy(tmp);
            });
        }
        gacha = Instantiate(Resources.Load<GameObject>("Prefab/Gacha"));
        gacha.transform.SetLocalPosY(100);
        gacha.GetComponent<ScriptGacha>().SetData(dia);
        button_gacha.GetComponent<Image>().Spread(1.8f, 0.5f);
        UpdateDia(-dia);
        UpdateGacha();
    }

    public void GachaClose() {
        if (gacha) {
            gacha.GetComponent<ScriptGacha>().OnClose();
        }
    }

    /// <summary>
    /// Opens at zero height, refreshes, then expands to 1020.
    /// </summary>
    public void OnTensei() {
        canvas_group_tensei.alpha = 1;
        image_tensei.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        UpdateTensei();
        DOTween.To(() => image_tensei.GetComponent<RectTransform>().sizeDelta, (value) => image_tensei.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1020), 0.2f);
    }

    private void UpdateTensei() {
        text_tensei.text = "転生Lv." + SingletonMonoBehaviour<DataManager>.Instance.GetTensei().ToString();
        text_tensei_tap.text = "(夢想封印の威力+" + SingletonMonoBehaviour<DataManager>.Instance.GetTensei().ToString() + "%)";
        // Floor must be above 500, so floor 500 itself keeps the button disabled unless debug is
        // on.
        if (debug || SingletonMonoBehaviour<DataManager>.Instance.GetFloor() > 500) {
            button_tensei.SetEnable(true);
        } else {
            button_tensei.SetEnable(false);
        }
    }

    /// <summary>
    /// Closes the tabs first, then replaces any existing rebirth panel, sliding the old one away.
    /// </summary>
    public void OnTenseiReady() {
        CloseTabAll();
        if (tensei) {
            GameObject tmp = tensei;
            tensei.transform.DOLocalMoveY(1920, 0.2f).SetEase(Ease.InOutBack).OnComplete(() => {
                Destroy(tmp);
            });
        }
        tensei = Instantiate(Resources.Load<GameObject>("Prefab/Tensei"));
    }

    /// <summary>
    /// Rebirth reset. It stops any running boss defeat sequence, calls Tensei, frees every object
    /// tagged Coin or TREASURE so pending pickups vanish, hides all magic circles, builds a fresh
    /// enemy with tensei = true so SetCreateEnemy gets false, refreshes skills and characters,
    /// closes the tabs and resets the background.
    /// </summary>
    public void TenseiStart() {
        if(enemy_damage_coroutine != null) {
            StopCoroutine(enemy_damage_coroutine);
        }
        SingletonMonoBehaviour<DataManager>.Instance.Tensei();
        GameObject[] golds = GameObject.FindGameObjectsWithTag("Coin");
        foreach (GameObject obj in golds) {
            Prefab.FreeInstance(obj);
        }
        GameObject[] treasures = GameObject.FindGameObjectsWithTag("TREASURE");
        foreach (GameObject obj in treasures) {
            Prefab.FreeInstance(obj);
        }
        UpdateTensei();
        for(int i = 0; i < magic_circle.Length; i++) {
            magic_circle[i].SetActive(false);
        }
        CreateEnemy(false, true);
        SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill();
        UpdateChara();
        CloseTabAll();
        image_bg.sprite = SingletonMonoBehaviour<StageManager>.Instance.GetSprite(0);
    }

    public void DiaDrop(int val) {
        StartCoroutine(DiaCoroutine(val));
    }

    /// <summary>
    /// Drops val dia one by one from (0, 6), 0.2 s apart; example: val 5 takes 1 s.
    /// </summary>
    private IEnumerator DiaCoroutine(int val) {
        WaitForSeconds wait = new WaitForSeconds(0.2f);
        for (int i = 0; i < val; i++) {
            yield return wait;
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_dia_out");
            Prefab.Dia.GetInstance().GetComponent<ScriptDia>().SetValueAndPosition(1, new Vector2(0f, 6f));
        }
    }

    public void CoinDrop(int val) {
        StartCoroutine(CoinCoroutine(val));
    }

    /// <summary>
    /// Drops val coins 0.05 s apart from (0, 6) with a sound on every second coin, and the coin
    /// value is read again for each one. Example: 20 coins take 1 s and play 10 sounds. The heal
    /// effect spawned at the start is freed after the last coin.
    /// </summary>
    private IEnumerator CoinCoroutine(int val) {
        GameObject ins = Prefab.heal_lv3.GetInstance(new Vector2(0, 5));
        WaitForSeconds wait = new WaitForSeconds(0.05f);
        for (int i = 0; i < val; i++) {
            yield return wait;
            if (i % 2 == 0) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_coin_out");
            }
            Prefab.Coin.GetInstance().GetComponent<ScriptCoin>().SetValueAndPosition(SingletonMonoBehaviour<DataManager>.Instance.GetGetGold(), new Vector2(0, 6));
        }
        Prefab.FreeInstance(ins);
    }

    /// <summary>
    /// Fills and opens the enlarged card view from a card's data, with a scale pop.
    /// </summary>
    public void OtherScale(ScriptOther val) {
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_ok");
        image_other_scale.gameObject.SetActive(true);
        image_other_scale.transform.DoScaleUpDown();
        image_other_scale_rare.sprite = val.GetRare();
        text_other_scale_rare.text = val.GetRareString();
        image_other_scale_back.sprite = val.GetBack();
        image_other_scale_chara.sprite = val.GetSprite();
        text_other_scale_name.text = val.GetName();
    }

    /// <summary>
    /// Acts only when the view is open, so CloseTabAll can call it without playing a stray close
    /// sound.
    /// </summary>
    public void OnOtherScaleClose() {
        if(image_other_scale.gameObject.activeSelf) {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_close");
            image_other_scale.gameObject.SetActive(false);
        }
    }

    public void OnOtherScaleTwitter() {
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(4, 0, text_other_scale_name.text);
    }

    /// <summary>
    /// Opens at zero height, refreshes the card list, then expands to 1490.
    /// </summary>
    public void OnOther() {
        canvas_group_other.alpha = 1;
        image_other.GetComponent<RectTransform>().sizeDelta = new Vector2(1065, 0);
        UpdateOther();
        DOTween.To(() => image_other.GetComponent<RectTransform>().sizeDelta, (value) => image_other.GetComponent<RectTransform>().sizeDelta = value, new Vector2(1065, 1490), 0.2f);
    }

    /// <summary>
    /// create rebuilds the card list under content_other, otherwise the existing entries are
    /// updated; the count, bonus percent and default-to-base coin texts are redrawn either way.
    /// </summary>
    private void UpdateOther(bool create = false) {
        if (create) {
            SingletonMonoBehaviour<CommonManager>.Instance.DestroyChildObject(content_other.transform);
            SingletonMonoBehaviour<EnemyManager>.Instance.CreateBossList(content_other);
        } else {
            SingletonMonoBehaviour<EnemyManager>.Instance.UpdateBossList();
        }
        text_other_all_count.text = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardAllCount().ToString() + "枚";
        text_other_count.text = SingletonMonoBehaviour<EnemyManager>.Instance.GetCardCount().ToString() + "/" + SingletonMonoBehaviour<EnemyManager>.Instance.GetCardMax().ToString();
        text_other_total.text = "+" + SingletonMonoBehaviour<EnemyManager>.Instance.GetCardPercent().ToString() + "%";
        text_other_coin.text = SingletonMonoBehaviour<CommonManager>.Instance.GetText(SingletonMonoBehaviour<DataManager>.Instance.GetDefaultGold()) + "→" + SingletonMonoBehaviour<CommonManager>.Instance.GetText(SingletonMonoBehaviour<DataManager>.Instance.GetBaseGold());
    }

    public void OnTwitter() {
        // The enemy name is included only on floors divisible by 10, the only floors where
        // CreateEnemy fills it in; otherwise an empty string is passed.
        SingletonMonoBehaviour<SocialManager>.Instance.Twitter(0, 0, (SingletonMonoBehaviour<DataManager>.Instance.GetFloor()%10==0)?text_enemy_name.text:"");
    }

    /// <summary>
    /// Made once and reused; after the panel is destroyed, Unity's overloaded null check returns
    /// true, so a later call makes a new one. The review, option and help panels below follow the
    /// same rule.
    /// </summary>
    public void OnRanking() {
        if(ranking == null) {
            ranking = Instantiate(Resources.Load<GameObject>("Prefab/Ranking"));
        }
    }

    public GameObject review=null;   

    public void OnReview() {
        if(review == null) {
                review= Instantiate(Resources.Load<GameObject>("Prefab/Review"));
        }

    }

    public void OnOption() { 
        if (option == null) {
            option = Instantiate(Resources.Load<GameObject>("Prefab/Option"));
        }
    }

    public void OnHelp() {
        if (help == null) {
            help = Instantiate(Resources.Load<GameObject>("Prefab/Help"));
        }
    }

    /// <summary>
    /// Deals one tap per frame at a random point left of the enemy. A GetRandom(3, 100) roll makes
    /// it critical at three times GetAtk(0). If skill 7 is active, GetAtk(7) adds a share in parts
    /// per 10000, rounded down. Example: attack 1000, critical, GetAtk(7) = 2500 gives 3000 + 750 =
    /// 3750. Hit effects play only when GetEffectAttack() returns 1.
    /// </summary>
    public void OnTap() {
        if(tap_count >= 1) {
            return;
        }

        Vector2 pos = new Vector2(Random.Range(SingletonMonoBehaviour<RangeManager>.Instance.GetScreenMinX() + 0.3f, -1.5f), Random.Range(-1.0f, 1.0f));
        bool cri = false;
        if (SingletonMonoBehaviour<CommonManager>.Instance.GetRandom(3, 100)) {
            cri = true;
        }
        if (SingletonMonoBehaviour<DataManager>.Instance.GetEffectAttack() == 1) {
            if (cri) {
                Prefab.e_lightning_hit_1.GetInstance(pos);
            } else {
                switch (tap_count_color%3) {
                    case 0:
                        Prefab.hit_blue_2.GetInstance(pos);
                        break;
                    case 1:
                        Prefab.hit_yellow_2.GetInstance(pos);
                        break;
                    case 2:
                        Prefab.hit_orange_2.GetInstance(pos);
                        break;
                }
            }
        }

        BigInteger dmg = 0;
        if (cri) {
            dmg = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0) * 3;
            if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(7)) {
                dmg += dmg * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(7) / 10000;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_attack_cri");
            DamageEnemy(dmg, pos, true, true);
        } else {
            dmg = SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(0);
            if (SingletonMonoBehaviour<SkillManager>.Instance.GetSkill(7)) {
                dmg += dmg * SingletonMonoBehaviour<SkillManager>.Instance.GetAtk(7) / 10000;
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("se_tap");
            DamageEnemy(dmg, pos, false, true);
        }

        tap_count++;
        tap_count_color++;

    }

    /// <summary>
    /// Trigger object that follows the finger while dragging; OnDrag reads the first touch, so it
    /// needs at least one active touch, and OnDragExit parks the object far off screen at (10000,
    /// 10000).
    /// </summary>
    public GameObject trigger_tap = null;
    public void OnDrag() {
        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.touches[0].position);
        trigger_tap.transform.position = pos;
    }

    public void OnDragExit() {
        trigger_tap.transform.position = new Vector2(10000, 10000);
    }

    /// <summary>
    /// Clears the one-tap-per-frame limit, then every UPDATE_TIME seconds refreshes the first open
    /// panel among skill, character and gacha, in that order; the rebirth and card tabs are not
    /// refreshed here.
    /// </summary>
    void Update() {
        tap_count = 0;

        update_rest -= Time.deltaTime;
        if (update_rest < 0) {
            if (canvas_group_skill.alpha == 1) {
                SingletonMonoBehaviour<SkillManager>.Instance.UpdateScriptSkill();
            } else if (canvas_group_chara.alpha == 1) {
                UpdateChara();
            } else if (canvas_group_gacha.alpha == 1) {
                UpdateGacha();
            }
            update_rest = UPDATE_TIME;
        }
    }

}
