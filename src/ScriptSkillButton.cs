/// <summary>
/// Runs a timed skill button through three phases: an active countdown held in limit (in seconds),
/// then a cooldown until use_time, then ready. UseSkill starts the active phase and saves the end
/// of the cooldown through DataBaseManager. A one-second coroutine counts limit down, skipping
/// ticks while the game is stopped, and UpdateTime redraws the timer text, fill and colours for
/// whichever phase applies.
/// </summary>
public class ScriptSkillButton : UnityEngine.MonoBehaviour
{
    public UnityEngine.UI.Button button_skill;
    public UnityEngine.UI.Image image_skill;
    public UnityEngine.UI.Text text_time;
    public UnityEngine.UI.Image image_chara;
    public int skill_type;
    private int limit;
    private System.DateTime use_time;
    public int time_next_limit;
    public int time_next_use;
    private bool is_enable;
    private void Awake()
    {
        StartCoroutine(UpdateCoroutine());
        // The button starts hidden until Init enables it.
        button_skill.transform.localScale = UnityEngine.Vector2.zero;
    }
    public void Init(bool init = false)
    {
        limit = 0;
        // Restores the saved cooldown end. The active phase is not restored, so limit starts at 0.
        // DateTime.Parse throws if the stored string is not a date.
        use_time = System.DateTime.Parse(SingletonMonoBehaviour<DataBaseManager>.Instance.GetCoolTime(skill_type));
        is_enable = init;
        image_chara.gameObject.SetActive(is_enable);
        button_skill.transform.localScale = (is_enable ? UnityEngine.Vector2.one : UnityEngine.Vector2.zero);
        UpdateTime();
    }
    public void OnSkill()
    {
        UseSkill();
    }
    public void UseSkill()
    {
        // Runs only when the button is enabled, not in its active phase, and off cooldown.
        if (!(is_enable && limit <= 0 && use_time <= System.DateTime.Now))
        {
            return;
        }
        limit = time_next_limit;
        PrefabsCache.Prefab energy = PrefabsCache.Prefab.Energy2;
        PrefabsCache.Prefab prefab = energy;
        UnityEngine.Vector3 position = base.transform.position;
        PrefabsCache.PrefabsCacheExtensions.GetInstance(prefab, position, 1f);
        ImageExtension.Spread(image_skill, 1.6f, 0.8f);
        // The saved cooldown end covers the active time plus the cooldown.
        use_time = System.DateTime.Now.AddSeconds(limit + time_next_use);
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCoolTime(skill_type, use_time);
        SingletonMonoBehaviour<SkillManager>.Instance.OnUseSkill(skill_type);
        UpdateTime();
    }
    private void UpdateTime()
    {
        if (limit > 0)
        {
            text_time.color = UnityEngine.Color.yellow;
            // Example: 75 seconds left shows 01:15, and the fill drains toward 0.
            text_time.text = (limit / 60).ToString("00") + ":" + (limit % 60).ToString("00");
            image_skill.fillAmount = (float)limit / (float)time_next_limit;
        }
        else if (System.DateTime.Now < use_time)
        {
            int totalSeconds = (int)(use_time - System.DateTime.Now).TotalSeconds;
            text_time.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f);
            image_chara.color = new UnityEngine.Color(0.3f, 0.3f, 0.3f);
            image_skill.color = UnityEngine.Color.white;
            text_time.text = (totalSeconds / 60).ToString("00") + ":" + (totalSeconds % 60).ToString("00");
            // The fill grows from 0 to 1 as the cooldown runs out.
            image_skill.fillAmount = 1f - (float)totalSeconds / (float)time_next_use;
        }
        else
        {
            // Colours are reset only once, when leaving the greyed cooldown state.
            if (image_chara.color == new UnityEngine.Color(0.3f, 0.3f, 0.3f))
            {
                image_skill.fillAmount = 1f;
                image_chara.color = UnityEngine.Color.white;
                image_skill.color = new UnityEngine.Color(1f, 0.8f, 0.6f);
            }
            text_time.text = "";
        }
    }
    private System.Collections.IEnumerator UpdateCoroutine()
    {
        UnityEngine.WaitForSeconds wait = new UnityEngine.WaitForSeconds(1f);
        while (true)
        {
            if (limit > 0)
            {
                if (SingletonMonoBehaviour<PlayManager>.Instance.game_type != PlayManager.eGameType.GAME_STOP)
                {
                    limit--;
                }
                if (limit <= 0)
                {
                    // Restarts the cooldown from the real end of the active phase, which pauses
                    // may have delayed.
                    use_time = System.DateTime.Now.AddSeconds(time_next_use);
                }
            }
            UpdateTime();
            yield return wait;
        }
    }
    public bool GetSkill()
    {
        return limit > 0;
    }
    public bool GetCool()
    {
        // True only during the cooldown, after the active phase has ended.
        return limit <= 0 && System.DateTime.Now <= use_time;
    }
    public void SkillReset()
    {
        image_skill.fillAmount = 1f;
        limit = 0;
        // MinValue, also saved, makes the skill usable at once.
        use_time = System.DateTime.MinValue;
        SingletonMonoBehaviour<DataBaseManager>.Instance.SetCoolTime(skill_type, use_time);
    }
    private void Update()
    {
    }
}
