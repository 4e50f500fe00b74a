/*
 * Holds named range mappers in two groups, one for player settings and one for AI. Each accessor
 * returns the AI group's mapper when passed true, otherwise the player's. UpgradeMapper.map
 * converts a value from the from-range to the to-range through Calculator.Map, and deMap converts
 * back by swapping the two ranges. With enableMapping off, both return the input unchanged.
 */
using UnityEngine;

public class CarUpgradeMapper : MonoBehaviour
{
	public enum SettingState
	{
		Player_Settings,
		AI_Setting
	}

	private static CarUpgradeMapper _Singleton;
	
	/// <summary>
	/// Falls back to a scene search when nothing is assigned yet, such as an access before Awake
	/// runs.
	/// </summary>
	public static CarUpgradeMapper Singleton
	{
		get
		{
			if ( _Singleton == null ) _Singleton = FindObjectOfType<CarUpgradeMapper>();
			return _Singleton;
		}
		set
		{
			_Singleton = value;
		}
	}

	public UpgradeMapperGroup playerSettings;
	public UpgradeMapperGroup AISettings;
	
	public UpgradeMapper engineMaxSpeedToMaxSpeedForward(bool _aiSettings = false)
	{
		if(_aiSettings)
			return AISettings.engineMaxSpeedToMaxSpeedForward;
		else
			return playerSettings.engineMaxSpeedToMaxSpeedForward;
	}

	public UpgradeMapper gripFrictionToTireFriction(bool _aiSettings = false)
	{
		if(_aiSettings)
			return AISettings.gripFrictionToTireFriction;
		else
			return playerSettings.gripFrictionToTireFriction;
	}

	public UpgradeMapper gripGripToDefaultGroundGrip(bool _aiSettings = false)
	{
		if(_aiSettings)
			return AISettings.gripGripToDefaultGroundGrip;
		else
			return playerSettings.gripGripToDefaultGroundGrip;
	}

	public UpgradeMapper accelerationMotorMaxToForceCurveShape(bool _aiSettings = false)
	{
		if(_aiSettings)
			return AISettings.accelerationMotorMaxToForceCurveShape;
		else
			return playerSettings.accelerationMotorMaxToForceCurveShape;
	}

	void Awake()
	{
		Singleton = this;
	}
}

/// <summary>
/// These defaults apply until the inspector overrides them.
/// </summary>
[System.Serializable]
public class UpgradeMapperGroup
{
	[UpgradeMapperStyle]
	public UpgradeMapper engineMaxSpeedToMaxSpeedForward = new UpgradeMapper(23.5f, 44.5f, 23.5f, 44.5f);
	
	[UpgradeMapperStyle]
	public UpgradeMapper gripFrictionToTireFriction = new UpgradeMapper(1.8f, 2.5f, 1.5f, 2f);
	
	[UpgradeMapperStyle]
	public UpgradeMapper gripGripToDefaultGroundGrip = new UpgradeMapper(.85f, 1.5f, 1.1f, 3f);
	
	[UpgradeMapperStyle]
	public UpgradeMapper accelerationMotorMaxToForceCurveShape = new UpgradeMapper(4.2f, 14f, .7f, 1f);
}

public class UpgradeMapperStyleAttribute : PropertyAttribute {}

[System.Serializable]
public class UpgradeMapper
{
	public float fromMin;
	public float fromMax;
	public float toMin;
	public float toMax;
	public bool enableMapping = true;

	public UpgradeMapper(float fromMin = 0, float fromMax = 1, float toMin = 0, float toMax = 1)
	{
		this.fromMin = fromMin;
		this.fromMax = fromMax;	
		this.toMin = toMin;
		this.toMax = toMax;
	}
	

	public float map(float value)
	{
		if(!enableMapping)
			return value;

		return Calculator.Map(value, fromMin, fromMax, toMin, toMax);

	}

	public float deMap(float value)
	{
		if(!enableMapping)
			return value;

		return Calculator.Map(value, toMin, toMax, fromMin, fromMax);
	}
}
