/*
 * Gives an object a floating health bar built from the UIHealth_Bar resource and forwards values,
 * names, images and flags to it. Awake creates the bar and Start points it at this transform.
 * Listeners registered while the controller is enabled hide the bar at race end and on mission
 * results, and apply ShowHideHealthBarEvent.
 */
using UnityEngine;

public class TimerBarController : MonoBehaviour {

    UIHealthBar _healthBar;
    public float height = 2f;
    
    // Use this for initialization
    void Awake()
    {
        if (_healthBar != null) return;
        GameObject obj = Instantiate(Resources.Load("UIHealth_Bar"), Vector3.zero, Quaternion.identity) as GameObject;
        _healthBar = obj.GetComponent<UIHealthBar>();
        _healthBar.setParent();
    }

	void Start () {
        
        if (_healthBar == null) return;
        _healthBar.setTarget(transform);
	}

    void OnEnable()
    {
        // Listeners are added here and removed in OnDisable, so a disabled or destroyed controller
        // receives no events.
        Events.instance.AddListener<OnRaceEndEvent>(OnRaceEnd);
        Events.instance.AddListener<ShowHideHealthBarEvent>(OnShowHideHealthBar);
        Events.instance.AddListener<MissionResultUIEvent>(OnMissionResultUI);
    }

    void OnDisable()
    {
        Events.instance.RemoveListener<OnRaceEndEvent>(OnRaceEnd);
        Events.instance.RemoveListener<ShowHideHealthBarEvent>(OnShowHideHealthBar);
        Events.instance.RemoveListener<MissionResultUIEvent>(OnMissionResultUI);
    }

    void OnRaceEnd(OnRaceEndEvent e)
    {
        show(false);
    }

    void OnMissionResultUI(MissionResultUIEvent e)
    {
        show(false);
    }

    void OnShowHideHealthBar(ShowHideHealthBarEvent e)
    {
        show(e.show);
    }

    public void setValue(float _value)
    {
        if (_healthBar)
        {
            _value = Mathf.Clamp(_value, 0, 1);
            // The value is inverted for the bar: 0.3 arrives as 0.7 and 0 as a full 1.
            _healthBar.setValue(1f - _value);
        }
    }

    public void setProfileImage(Texture2D _image, int index, bool showDefaultImage = false)
    {
        // These forwarders assume the bar was created in Awake.
        _healthBar.setProfileImage(_image, index, showDefaultImage);
    }

    public void setName(string _name)
    {
        _healthBar.setName(_name);
    }

    public void setPower(string _power)
    {
        _healthBar.setPower(_power);
    }

    public void setAgressionType(AIBoss.AgressionType _type) {
        _healthBar.setAgressionType(_type);
    }

    public void setAgressionActive(bool value) {
        _healthBar.setAgressionActive(value);
    }

    public bool showName
    {
        get { return _healthBar.showName; }
        set { _healthBar.showName = value; }
    }

    public bool showPower
    {
        get { return _healthBar.showPower; }
        set { _healthBar.showPower = value; }
    }

    public void destroySelf() {
        // Only an enabled controller destroys its bar, which is a separately instantiated object.
        if (!enabled)
            return;
        Destroy(_healthBar.gameObject);
    }

    public void show(bool _value)
    {
        if (_healthBar)
        {
            _healthBar.isActive = _value;
        }
    }
}
