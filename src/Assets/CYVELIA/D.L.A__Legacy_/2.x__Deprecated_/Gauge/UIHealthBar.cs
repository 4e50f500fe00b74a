/*
 * Shows a health bar for a target transform that follows it in world space. LateUpdate places the
 * bar at the target plus offset and turns it to face the camera. It hides the panel while the
 * target is more than 50 units from the player's car. setValue puts a clamped fraction into the
 * foreground fill and blends the fill's color through the configured curves. setTarget fills in
 * the name, power and profile image only when the target is the player's own car. setParent
 * attaches the bar to a root canvas that the canvas property finds, or creates if none exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHealthBar : MonoBehaviour {
	public GameObject CanvasPrefab; 
	public GameObject panel;

	/// <summary>
	/// One color stop of the bar. setValue feeds 1 minus the fill fraction into curve and uses the
	/// result as the blend weight toward color. With the default linear curve, a stop has full
	/// weight at zero health and none at full health.
	/// </summary>
	[System.Serializable]
	public class HealthColor{
		public Color color;
		public AnimationCurve curve = AnimationCurve.Linear(0f,0f,1f,1f);
	}
	
	public ProfileImageAtlas atlas;

	public Image profileImage;
	public Image BG;
	public Image FG;
	public HealthColor[]colors;
	
	public TextMesh lb_name;
	public TextMesh lb_power;
	
	public GameObject powerPanel;
	public GameObject agressionHunting;
	public GameObject agressionNormal;
	public GameObject agressionClean;
	
	public Transform target;
	public float width = 100;
	public float height = 10;
	private float percent = 1f;
	public Vector3 offset = new Vector3(0,3,0);
	
	private Camera m_camera;
	
	private AIBoss _aiBoss;
	
  	private Vector3 screenPos;
  	private Vector3 newPosition;

	private Texture2D tempTexture;

	private AIBoss.AgressionType previousAgressionType = AIBoss.AgressionType.Normal;

	/// <summary>
	/// A null sprite hides the image. Otherwise the sprite is put into the atlas under
	/// "profile_images_" plus index, for example "profile_images_0" for index 0.
	/// </summary>
	private void setProfileImage(Sprite _sprite, int index){
		if(_sprite == null){
			profileImage.gameObject.SetActive(false);
		}else{
			profileImage.gameObject.SetActive(true);
			profileImage.sprite = atlas.replaceSprite("profile_images_"+index, _sprite);
		}
		
	}
	
	/// <summary>
	/// For a null texture, the default atlas sprite is shown only when showDefaultImage is true,
	/// and the image is hidden otherwise. A texture is wrapped whole in a sprite with a centred
	/// pivot.
	/// </summary>
	public void setProfileImage(Texture2D _texture2D, int index, bool showDefaultImage = false){
		if(_texture2D == null){
			profileImage.gameObject.SetActive(showDefaultImage);
			if(showDefaultImage){
				profileImage.sprite = atlas.getDefaultSprite();
			}
		}else{
			setProfileImage(Sprite.Create(_texture2D , new Rect(0,0,_texture2D.width , _texture2D.height),new Vector2(0.5f,0.5f)), index);
		}
	}

	public void setName(string _name){
		// Names are cut to 10 characters plus "...". For example, "Maximilianus" (12 characters)
		// becomes "Maximilian...".
		if(_name.Length > 10) {
			_name = _name.Substring(0 , 10) + "...";
		}

		lb_name.text = _name;
	}
	
	public void setPower(string _power){
		lb_power.text = _power;
	}

	private Canvas _canvas;
	public Canvas canvas{
		get{
			// The loop does not stop early, so the last root-level canvas in the array wins. The
			// result is cached, and CanvasPrefab is instantiated only when no root canvas exists.
			if(_canvas == null){
				Canvas[] list = GameObject.FindObjectsOfType<Canvas>();
				for(int i=0 ; i<list.Length ; ++i){
					//check for local root
					if(list[i].transform.parent == null){
						_canvas = list[i];
					}
				}
			}

			if(_canvas == null){
				GameObject cv = GameObject.Instantiate(CanvasPrefab);
				cv.transform.localScale = Vector3.one;
				_canvas = cv.GetComponent<Canvas>();
			}

			return _canvas;
		}
	}

	public void setParent(){
		transform.SetParent(canvas.transform);
		transform.localScale = Vector3.one;
	}
	
	/// <summary>
	/// The camera is read once here, so LateUpdate does nothing until both the camera and target
	/// are set.
	/// </summary>
	void Start(){
		m_camera = CameraManager.MainCamera;
	}
	
	void LateUpdate(){
		if(m_camera == null || target == null){
			return;
		}
		// The panel is toggled only when its state differs, so it is not set active again every
		// frame.
		if(isTargetOutsideOfTheRange){
			if(panel.activeSelf){
				panel.SetActive(false);
			}
		}else{
			newPosition = this.target.position + offset;
	    	transform.localPosition = newPosition;
			transform.LookAt(m_camera.transform);
			if(!panel.activeSelf){
				panel.SetActive(true);
			}
		}
	}
	
	public void setAgressionActive(bool value){
		agressionClean.SetActive(value);
		agressionNormal.SetActive(value);
		agressionHunting.SetActive(value);
	}

	public void setAgressionType(AIBoss.AgressionType _type){
		if(previousAgressionType == _type){
			return;
		}
		previousAgressionType = _type;
		setAgressionActive(false);
		switch(_type){
			case AIBoss.AgressionType.Normal:
				agressionNormal.SetActive(true);
				break;
			case AIBoss.AgressionType.Hunting:
				agressionHunting.SetActive(true);
				break;
			case AIBoss.AgressionType.Clean:
				agressionClean.SetActive(true);
				break;
		}
	}
	
	/// <summary>
	/// The check measures from the player's car, not from the camera, so GameManager.Player.car
	/// must exist whenever a target is set.
	/// </summary>
	private bool isTargetOutsideOfTheRange{
		get{
			return Vector3.Distance(GameManager.Player.car.transform.position , target.position) > 50;
		}
	}
	
	/// <summary>
	/// Power and profile image are hidden first when AsyncManager is inactive. Targets other than
	/// the player's car only store the target and its AIBoss.
	/// </summary>
	public void setTarget(Transform _target){
		if(!AsyncManager.isActive){
			powerPanel.SetActive(false);
			profileImage.gameObject.SetActive(false);
		}
		this.target = _target;
		_aiBoss = target.GetComponent<AIBoss>();
		
		if(_target == GameManager.Player.car.transform){
			// my player
			showPower = AsyncManager.isActive;
			showName = AsyncManager.isActive;
			
			setName(PlayerLocalData.Name);
			lb_power.text = GameManager.Player.car.getHP().ToString();
			
			string _los = PlayerLocalData.URLProfileImage;
			
			// Paths containing ".png" load asynchronously and fall back to the default profile
			// image when the load returns null. Other paths are looked up as a fake image by name,
			// with the same fallback.
			if(_los.Contains(".png")){
				StartCoroutine(ImageDataHelper.getTexture2DProfileImage(delegate(Texture2D texture) {
					if(texture != null){
						// success
						setProfileImage(texture , 0 , AsyncManager.isActive);
					}else{
						// fail
						if(texture == null){
							texture = GameManager.Singleton.defaultProfileImage;
						}
						
						setProfileImage(texture , 0 , AsyncManager.isActive);
					}
				}, _los));
			}
			else{
				tempTexture = GameManager.Singleton.getFakeProfileImageByName(_los);
                if (tempTexture == null){
                    tempTexture = GameManager.Singleton.defaultProfileImage;
                }
				setProfileImage(tempTexture , 0 , AsyncManager.isActive);
			}
			// Visibility of the profile image follows showName here. When the asynchronous load
			// finishes, its callback sets it again.
			profileImage.gameObject.SetActive(showName);
		}
	}
	
	public bool showName{
		get{
			return lb_name.gameObject.activeSelf;
		}
		set{
			lb_name.gameObject.SetActive(value);
		}
	}

	public bool showPower{
		get{
			return powerPanel.activeSelf;
		}
		set{
			powerPanel.SetActive(value);
		}
	}
	
	/// <summary>
	/// Example with colors of green then red, both with linear curves, and value 0.25: 1 - 0.25 =
	/// 0.75. The first step lerps green to green, and the second lerps green to red by 0.75, giving
	/// mostly red. At least one color entry is required.
	/// </summary>
	public void setValue(float _value) {
		
		percent = Mathf.Clamp(_value , 0f , 1f);
		
		if(FG) {
			// update fill amount
			FG.fillAmount = percent;
			
			// change bar color
			FG.color = colors[0].color;
			
			for(int i =0 ; i < colors.Length ; ++i) {
				FG.color = Color.Lerp(FG.color , colors[i].color , colors[i].curve.Evaluate(1 - percent));
			}
		}
	}

	/// <summary>
	/// The getter reads only the panel, while the setter switches both the panel and the whole
	/// GameObject.
	/// </summary>
	public bool isActive{
		get{
			return panel.activeSelf;
		}
		set{
			panel.SetActive(value);
			gameObject.SetActive(value);
		}
	}
}
