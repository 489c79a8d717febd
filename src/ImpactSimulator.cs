using System.Collections;
using UnityEngine;
using XInputDotNetPure;

public class ImpactSimulator : MonoBehaviour
{
	private GamePadState gpState;
	private GamePadState prevGPState;

	[Range(1, 8)]
	public float maxShakeStrength;

	private bool enableScreenshake;

	private void Awake()
	{
		EventManager<int, float, bool>.AddListener(EventType.OnImpact, CreateImpact);
		EventManager<int, float>.AddListener(EventType.OnScreenShake, ApplyScreenshake);
		EventManager<int, float>.AddListener(EventType.OnGlobalScreenshake, ApplyGlobalScreenshake);
		EventManager<int, float>.AddListener(EventType.OnVibrateController, VibrateController);
	}

	private void Start()
	{
		enableScreenshake = PlayerPrefs.GetInt("enableScreenshake", 1) == 1 ? true : false;
	}

	private void CreateImpact(int playerID, float velocity, bool playSound = true)
	{
		// A missing key reads as 1, GlobalSettingsManager's default level; at 0 ApplyScreenshake
		// does nothing and no hitstun is applied, but the sound still plays.
		int screenshakeIntensityPref = PlayerPrefs.GetInt("screenshakeIntensity", 1);

		//Experimental impact value tiers
		if (velocity > 30f)
		{
			ApplyScreenshake(playerID, screenshakeIntensityPref == 2 ? 1f : 0.5f);

			//Simulate impact by adding hitstun
			if (screenshakeIntensityPref > 0)
			{
				ApplyHitstun(screenshakeIntensityPref == 2 ? 0.25f : 0.1f);
			}

			if (playSound)
			{
				GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.ImpactHeavy);
			}
		}
		else if (velocity > 15f)
		{
			ApplyScreenshake(playerID, screenshakeIntensityPref == 2 ? 0.5f : 0.25f);

			//Simulate impact by adding hitstun
			if (screenshakeIntensityPref == 2)
			{
				ApplyHitstun(0.1f);
			}

			if (playSound)
			{
				GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.ImpactMedium);
			}
		}
		else if (velocity > 7.5f)
		{
			ApplyScreenshake(playerID, 0.25f);

			if (playSound)
			{
				GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.ImpactLight);
			}
		}
		else if (velocity > 2.5f)
		{
			ApplyScreenshake(playerID, 0.25f);

			if (playSound)
			{
				GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.ImpactTackle);
			}
		}
	}

	private void ApplyScreenshake(int playerID, float intensity)
	{
		if (!enableScreenshake || PlayerPrefs.GetInt("screenshakeIntensity", 1) == 0)
		{
			return;
		}

		//Check if CameraFollowsP1 is enabled, use a different screenshake method if so
		StartCoroutine(PlayerPrefs.GetInt("cameraFollowsP1", 0) == 1 ? _ApplyScreenshakeLocal(intensity) : _ApplyScreenshake(intensity));

		//Rumble the controller of the player who was hit
		StartCoroutine(_VibrateController(playerID, intensity * 0.5f));
	}

	private void ApplyGlobalScreenshake(int playerCount, float intensity)
	{
		// Unlike ApplyScreenshake, this ignores the intensity setting of 0.
		if (!enableScreenshake)
		{
			return;
		}

		//Check if CameraFollowsP1 is enabled, use a different screenshake method if so
		StartCoroutine(PlayerPrefs.GetInt("cameraFollowsP1", 0) == 1 ? _ApplyScreenshakeLocal(intensity) : _ApplyScreenshake(intensity));

		//Rumble the controller of all players
		for (int i = 0; i < playerCount; i++)
		{
			StartCoroutine(_VibrateController(i, intensity * 0.5f));
		}
	}

	private void VibrateController(int playerIndex, float duration)
	{
		StartCoroutine(_VibrateController(playerIndex, duration));
	}

	/// <summary>
	/// Vibrate a player's controller for a specified amount of time.
	/// </summary>
	/// <param name="playerIndex"></param>
	/// <param name="duration"></param>
	private IEnumerator _VibrateController(int playerIndex, float duration)
	{
		PlayerIndex index;

		// Player indices start at 0, the pad numbers at One.
		switch (playerIndex + 1)
		{
			default:
				index = PlayerIndex.One;
				break;

			case 1:
				index = PlayerIndex.One;
				break;

			case 2:
				index = PlayerIndex.Two;
				break;

			case 3:
				index = PlayerIndex.Three;
				break;

			case 4:
				index = PlayerIndex.Four;
				break;
		}

		//Rumble controller until timeframe is reached, then stop vibration
		GamePad.SetVibration(index, 1f, 1f);
		yield return new WaitForSeconds(duration);
		GamePad.SetVibration(index, 0, 0);
	}

	private void ApplyHitstun(float seconds)
	{
		if (!enableScreenshake)
		{
			return;
		}

		StartCoroutine(_ApplyHitstun(seconds));
	}

	private IEnumerator _ApplyScreenshake(float initIntensity)
	{
		float intensity = initIntensity;

		while (intensity > 0)
		{
			// Each step keeps 90% of the intensity and stops below 0.1, so 1.0 takes about 22
			// steps, roughly 0.37 s.
			intensity = Mathf.Lerp(intensity, 0, 0.1f); //The camera movement looks more visually pleasing if we lerp from current - 0
			if (intensity < 0.1f)
			{
				intensity = 0;
			}

			// Offsets are only positive, so the camera jitters up and right from its rest point at
			// z = -10.
			transform.parent.position = new Vector3(0, 0, -10f) + new Vector3(RNG(intensity), RNG(intensity));

			yield return new WaitForSeconds(0.0167f);
		}
	}

	private IEnumerator _ApplyScreenshakeLocal(float initIntensity)
	{
		float intensity = initIntensity;

		while (intensity > 0)
		{
			intensity = Mathf.Lerp(intensity, 0, 0.1f); //The camera movement looks more visually pleasing if we lerp from current - 0
			if (intensity < 0.1f)
			{
				intensity = 0;
			}

			transform.parent.localPosition = new Vector3(0, 0, -10f) + new Vector3(RNG(intensity), RNG(intensity));

			yield return new WaitForSeconds(0.0167f);
		}

		transform.parent.localPosition = new Vector3(0, 0, -10f);
	}

	private float RNG(float intensity)
	{
		// Float overload, so the result can be anywhere from 0 to intensity.
		return Random.Range(0, intensity);
	}

	/// <summary>
	/// Briefly slows down time to simulate hitstun.
	/// </summary>
	/// <param name="seconds"></param>
	/// <returns></returns>
	private IEnumerator _ApplyHitstun(float seconds)
	{
		Time.timeScale = 0.1f;
		// WaitForSeconds uses scaled time, so seconds * 0.1 at a 0.1 time scale lasts about
		// `seconds` in real time; 0.25 freezes for about 0.25 s.
		yield return new WaitForSeconds(seconds * 0.1f);
		Time.timeScale = 1f;
	}

	private void OnDestroy()
	{
		EventManager<int, float, bool>.RemoveListener(EventType.OnImpact, CreateImpact);
		EventManager<int, float>.RemoveListener(EventType.OnScreenShake, ApplyScreenshake);
		EventManager<int, float>.RemoveListener(EventType.OnGlobalScreenshake, ApplyGlobalScreenshake);
		EventManager<int, float>.RemoveListener(EventType.OnVibrateController, VibrateController);
	}
}
