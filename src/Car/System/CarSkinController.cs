/*
 * Swaps a car's atlas materials when its skin changes, using the garage, cruise or wreck atlas
 * according to carType. When a CarSelectedEvent arrives for its own car, it applies the pattern's
 * selected skin until an initial skin is recorded, and after that it unsubscribes. SetCarSkin
 * keeps _current_car_skin as the skin whose atlas is on the meshes now, so each later call can
 * find that atlas in the renderers and replace it. A sibling FlashController is re-initialised
 * after a change.
 */
using UnityEngine;

public class CarSkinController : MonoBehaviour
{
    /// <summary>
    /// Selects which atlas of a CarSkin is used: Cruise uses cruiseCarAtlas, Wreck uses
    /// wrecksCarAtlas and Garage uses garageCarAtlas.
    /// </summary>
    public enum CarType
    {
        Cruise = 0,
        Wreck = 1,
        Garage = 2,
    }

    public CarType carType = CarType.Garage;

    /// <summary>
    /// Renderers whose material slots are scanned for the current atlas; Awake logs an error when
    /// the array is empty.
    /// </summary>
    public MeshRenderer[] carParts;
    
    private Car _car;

    private CarSkin _current_car_skin;

    /// <summary>
    /// Becomes true once the first skin or default has been recorded; after that OnCarSelect stops
    /// re-applying skins.
    /// </summary>
    private bool initialCarSkinIsSet = false;
    
    private void OnStart()
    {
        _car = GetComponent<Car>();
    }


    private void OnEnable()
    {
        Events.instance.AddListener<CarSelectedEvent>(OnCarSelect);
    }

    private void OnDisable()
    {
    }


    private void OnDestroy()
    {
        Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelect);
    }

    private void OnCarSelect(CarSelectedEvent e)     
    {
        if (_car == e.car)
        {
            if (!initialCarSkinIsSet) 
            {
                SetCarSkin(_car.pattern.getSelectedCarSkin());
            }
            else
            {
                Events.instance.RemoveListener<CarSelectedEvent>(OnCarSelect); // car skin is set once, no point to listen after that
            }
        }
    }

    private void Awake()
    {
        if (carParts.Length == 0)
        {
            UnityEngine.Debug.LogError("Car meshes are not set");
            return;
        }
    }

    /// <summary>
    /// When aiCarDefaultSkin is given, it replaces the pattern default, removes the need for a Car
    /// with a pattern, and counts as a default skin. A null skin only records the default and
    /// leaves materials unchanged.
    /// </summary>
    public void SetCarSkin(CarSkin skin, CarSkin aiCarDefaultSkin = null)
    {
       

        _car = GetComponent<Car>();

        if (aiCarDefaultSkin == null)
        {
            if (carType != CarType.Wreck)
            {
                if (_car == null || _car.pattern == null)
                {
                    UnityEngine.Debug.LogError("aiCarDefaultSkin == null && carType != CarType.Wreck && (_car == null || _car.pattern == null)");
                    return;
                }
            }
        }

        FlashController flash = GetComponent<FlashController>();

        Material new_atlas = null;

        if (skin == null)
        {
            if (flash != null)
            {
                flash.init();
            }

            _current_car_skin = aiCarDefaultSkin != null ? aiCarDefaultSkin: (_car != null && _car.pattern != null? _car.pattern.getDefaultCarSkin(): aiCarDefaultSkin);

            initialCarSkinIsSet = true;

            return;
        }

        new_atlas = carType == CarType.Garage ? skin.garageCarAtlas : (carType == CarType.Cruise ? skin.cruiseCarAtlas : skin.wrecksCarAtlas);
        

        if (new_atlas == null)
        {
            UnityEngine.Debug.LogError("CAR ATLAS is not set in car pattern (" + skin.id + ", "+ carType.ToString() +")");

            if (flash != null)
            {
                flash.init();
            }

            return;
        }

        // On the first call a default skin is only recorded, and the materials are left as they
        // are.
        bool skin_should_be_used_by_default = skin.isActive && skin.isDefault || skin == aiCarDefaultSkin;
        
        if (!initialCarSkinIsSet)
        {
            if (skin_should_be_used_by_default)
            {
                _current_car_skin = skin;

                initialCarSkinIsSet = true;
                return;
            }                
        }

        Material current_atlas = null;

        if (_current_car_skin == null)
        {
            if (aiCarDefaultSkin != null)
            {
                _current_car_skin = aiCarDefaultSkin;
            }
            else
            {
                UnityEngine.Debug.LogError("Current skin is unknown");

                return;
            }
        } 

        current_atlas = carType == CarType.Garage ? _current_car_skin.garageCarAtlas : (carType == CarType.Cruise ? _current_car_skin.cruiseCarAtlas : _current_car_skin.wrecksCarAtlas);

        if (current_atlas == null)
        {
            UnityEngine.Debug.LogError("Current atlas is unknown");

            return;
        }
        
        // Example: a Cruise car with current cruise atlas A and new atlas B; a part with slots [A,
        // G] becomes [B, G]. The array is rebuilt and assigned back because Unity's
        // sharedMaterials getter returns a copy, so editing that copy in place would not reach the
        // renderer.
        for (int i = 0; i < carParts.Length; i++)
        {
            Material[] mats = new Material[carParts[i].sharedMaterials.Length];
            for (int j = 0; j < mats.Length; j++) {
                mats[j] = carParts [i].sharedMaterials [j];
                if (mats [j] == current_atlas) {
                    mats [j] = new_atlas;
                }
            }
            carParts [i].sharedMaterials = mats;
        }

        if (flash != null)
        {
            flash.init(); 
        }

        if (!initialCarSkinIsSet)
        {
            initialCarSkinIsSet = true;
        }

        // Recorded last so that the next call searches the renderers for this skin's atlas.
        _current_car_skin = skin;
    }
}
