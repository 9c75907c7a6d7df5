/*
 * A single persistent audio component: a second instance removes itself, and the first builds
 * three AudioSources, one each for effects, looping music and voices. It then applies the saved
 * volumes without writing them back. Sound names resolve to clips under Sound/ at each play call,
 * and the volume setters keep the int level, the source's 0–1 volume and, on request, the database
 * in step.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays sound effects, background music and voices from Resources/Sound, each on its own
/// AudioSource; volumes (0-10) come from Main's SE, BGM and VOICE.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	private const float VOLUME_MAX = 10f;

	private AudioSource source_se;
	private AudioSource source_bgm;
	private AudioSource source_voice;

	private int volume_se;
	private int volume_bgm;
	private int volume_voice;

	void Awake()
	{
		//シーン遷移で破棄対象としない。シングルトンの複数持ちを防ぐ
		if (this != SingletonMonoBehaviour<AudioManager>.Instance)
		{
			// Only this component is destroyed, and the return skips source creation, so a
			// duplicate never plays sound.
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);

		// Sources must exist before the saved volumes are applied, since each setter writes to its
		// source.
		source_se = gameObject.AddComponent<AudioSource>();
		source_bgm = gameObject.AddComponent<AudioSource>();
		source_bgm.loop = true;
		source_voice = gameObject.AddComponent<AudioSource>();

		//保存された音量
		SetVolumeSE(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("SE"), false);
		SetVolumeBGM(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("BGM"), false);
		SetVolumeVOICE(SingletonMonoBehaviour<DataBaseManager>.Instance.GetInt("VOICE"), false);
	}

	private AudioClip GetClip(string name)
	{
		return Resources.Load<AudioClip>("Sound/" + name);
	}

	//効果音(delay秒後に鳴らす)
	public void PlaySE(string name, float delay = 0f)
	{
		if (delay > 0f)
		{
			StartCoroutine(PlaySECoroutine(name, delay));
		}
		else
		{
			// PlayOneShot lets overlapping effects share one source without cutting each other
			// off.
			source_se.PlayOneShot(GetClip(name));
		}
	}

	private IEnumerator PlaySECoroutine(string name, float delay)
	{
		// WaitForSeconds counts scaled game time.
		yield return new WaitForSeconds(delay);
		source_se.PlayOneShot(GetClip(name));
	}

	//BGM
	public void PlayBGM(string name)
	{
		// Setting a new clip on the looping source restarts the music from its start.
		source_bgm.clip = GetClip(name);
		source_bgm.Play();
	}

	public void StopBGM()
	{
		source_bgm.Stop();
	}

	//ボイス(前のボイスは止める)
	public void PlayVOICE(string name)
	{
		source_voice.clip = GetClip(name);
		source_voice.Play();
	}

	//音量設定(saveでDBへ保存)
	public void SetVolumeSE(int val, bool save)
	{
		volume_se = val;
		// Dividing by the float constant keeps the fraction: a level of 7 gives 0.7.
		source_se.volume = val / VOLUME_MAX;
		if (save)
		{
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("SE", val);
		}
	}

	public void SetVolumeBGM(int val, bool save)
	{
		volume_bgm = val;
		source_bgm.volume = val / VOLUME_MAX;
		if (save)
		{
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("BGM", val);
		}
	}

	public void SetVolumeVOICE(int val, bool save)
	{
		volume_voice = val;
		source_voice.volume = val / VOLUME_MAX;
		if (save)
		{
			SingletonMonoBehaviour<DataBaseManager>.Instance.SetData("VOICE", val);
		}
	}

	public int GetVolumeSE()
	{
		return volume_se;
	}

	public int GetVolumeBGM()
	{
		return volume_bgm;
	}

	public int GetVolumeVOICE()
	{
		return volume_voice;
	}
}
