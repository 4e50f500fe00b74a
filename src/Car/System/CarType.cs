/*
 * A ScriptableObject pattern for one player car: identity, price, research gate, component upgrade
 * groups and skins, plus the per-player upgrade and skin state stored in the player_car table.
 * That state is keyed by player ID and fullName and is stored as a CarData JSON string. getData
 * loads the stored row once through loadDataFromDB and then rebuilds CarData from the in-memory
 * flags; saveData writes it back. Each stat getter reads a fixed group index (0 engine speed, 1
 * grip, 3 motor, 4 nitro) and takes the value of the last upgraded component.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class PlayerCarPattern : ScriptableObject
{
    public string merk = "BMW";
    public string model = "BMW";    
    public Car.Type type;
    public Car.Tier tier;
    public float mass = 1300;
    
    public Vector3 playerCenterOfMassPosition = Vector3.zero;

    public ResearchTopic researchTopic;

    [PriceAttribute]
    public Price price = new Price();

    [CarComponentListAttribute]
    public CarComponentList componentList = new CarComponentList();

    [CarSkinAttribute]
    public CarSkin[] carSkins;


    private bool _dataIsLoaded = false;

    /// <summary>
    /// Row key for the stored data: trimmed merk, an underscore, then trimmed model. For example,
    /// "BMW" and "M3" give "BMW_M3"; an empty merk leaves just the model.
    /// </summary>
    public string fullName
    {
        get
        {
            string n = merk.Trim();

            if (n != string.Empty)
            {
                n += "_";
            }

            n += model.Trim();

            return n;
        }
    }

    /// <summary>
    /// Same join with a space instead of an underscore, upper-cased, for example "BMW M3".
    /// </summary>
    public string displayName
    {
        get
        {
            string n = merk.Trim();

            if (n != string.Empty)
            {
                n += " ";
            }

            n += model.Trim();

            return n.ToUpper();
        }
    }

    public bool isResearched
    {
        get
        {
            // A car with no research topic counts as researched, so isLocked is false for it.
            return researchTopic == null || researchTopic.isResearched;
        }
    }

    public bool isResearchUnlocked
    {
        get
        {
            return researchTopic != null && !researchTopic.isUnlocked;
        }
    }

    public bool isLocked
    {
        get
        {
            return !isResearched;
        }
    }

    /// <summary>
    /// Returns the first component in the named group that is not yet upgraded. It returns null if
    /// that component is locked or if every component is upgraded. First throws if no group has the
    /// category.
    /// </summary>
    public CarComponent getComponent(string category, int index)
    {
        CarComponentGroup group = componentList.groups.First(x => x.category == category);

        for (int i = 0; i < group.components.Length; i++)
        {
            if (group.components[i].isUpgraded) continue;

            if (group.components[i].isLocked) return null;

            return group.components[i];
        }

        return null;
    }

    public void loadDataFromDB(string playerId = "")
    {
        // The flag is set before any work so each instance loads once, and so the getData calls
        // below, which call back into this method, do not recurse.
        if (_dataIsLoaded == true) return;
        _dataIsLoaded = true;

        MGDataTable table = MGData.db.getTable("player_car");

        if (playerId == string.Empty)
        {
            playerId = PlayerLocalData.ID;
        }

        // Create table and save, if not exists..
        if (table == null)
        {
            // With no table yet, the in-memory state is serialised into a new row and the whole
            // database is saved.
            table = new MGDataTable("player_car");

            MGRow row = new MGRow();
            MGCell cell = new MGCell("player_car_player_id", playerId);
            row.addCell(cell);
            cell = new MGCell("player_car_car_name", fullName);
            row.addCell(cell);
            cell = new MGCell("player_car_car_data", LitJson.JsonMapper.ToJson(getData()));
            row.addCell(cell);

            table.addRow(row);

            MGData.db.addTable(table);
            MGData.Save(MGData.db);

        } else
        {
            // Finds the row matching both player ID and fullName; if one is found, its JSON
            // overwrites the in-memory upgrade and skin flags.
            MGRow row = table.getRow(new MGCell[] { new MGCell("player_car_player_id", playerId), new MGCell("player_car_car_name", fullName) });

            if (row != null)
            {
                setData(LitJson.JsonMapper.ToObject<CarData>(row.getCell("player_car_car_data").value));
            }
            else
            {
                // No row exists for this player and car, so the current in-memory state is stored
                // as the first record.
                row = new MGRow();
                MGCell cell = new MGCell("player_car_player_id", playerId);
                row.addCell(cell);
                cell = new MGCell("player_car_car_name", fullName);
                row.addCell(cell);
                cell = new MGCell("player_car_car_data", LitJson.JsonMapper.ToJson(getData()));
                row.addCell(cell);

                table.addRow(row);

                MGData.Save(MGData.db);
            }
        }
    }

    /// <summary>
    /// Applies stored state to the pattern. For each upgrade entry, components at or below
    /// upgradedIndex are marked upgraded and the rest are cleared: upgradedIndex 2 in a
    /// five-component group gives T,T,T,F,F, and -1 gives none. Groups with no entry keep their
    /// flags.
    /// </summary>
    public void setData(CarData _data)
    {
        // Load upgrades...
        for (int i = 0; i < _data.componentUpgrades.Count; i++)
        {
            // Position of the first entry equal to this one; it is i unless an earlier entry
            // compares equal.
            int index = _data.componentUpgrades.IndexOf(_data.componentUpgrades[i]);

            if (componentList.groups.Length > index)
            {
                CarComponent[] components = componentList.groups[index].components;

                for (int j = 0; j < components.Length; j++)
                {
                    if (j <= _data.componentUpgrades[i].upgradedIndex)
                    {
                        components[j].isUpgraded = true;
                    }
                    else
                    {
                        components[j].isUpgraded = false;
                    }
                }
            }
        }

        // load skin data
        // of saved skin data is less than a number of available skins, then it should be assumed, that skin is not available
        // of saved skin is more than a number of available skins, then there is an error..

        for (int i = 0; i < _data.carSkins.Count; i++)
        {
            // Skins are matched by position, not by id, and the stored id is copied onto the
            // pattern skin. Extra stored entries are only logged.
            if (i < carSkins.Count())
            {
                carSkins[i].isPurchased = _data.carSkins[i].isPurchased;
                carSkins[i].isSelected = _data.carSkins[i].isSelected;
                carSkins[i].id = _data.carSkins[i].id;
            }
            else
            {
                UnityEngine.Debug.LogError("Received data has more car skins than the pattern " + fullName);
            }
        }
    }

    /// <summary>
    /// Builds CarData from the current flags. For every model except Tutorial, the instance's first
    /// call merges the stored state first, so in-memory changes made before that load are replaced
    /// by stored values.
    /// </summary>
    public CarData getData()
    {
        if (model != "Tutorial")
        {
            loadDataFromDB();
        }

        CarData _data = new CarData();

        CarComponentGroup[] _componentGroups = componentList.groups;

        // construct the data object
        for (int j = 0; j < _componentGroups.Length; j++)
        {
            // componentUpgrades[j] is indexed without being added, so a new CarData must already
            // hold one entry per group. upgradedIndex ends as the last upgraded position and max
            // as the last locked one: upgraded T,T,F,F with locked F,F,F,T gives 1 and 3.
            CarComponent[] _components = _componentGroups[j].components;

            for (int i = 0; i < _components.Length; i++)
            {
                if (_components[i].isUpgraded) _data.componentUpgrades[j].upgradedIndex = i;
                if (_components[i].isLocked) _data.componentUpgrades[j].max = i;
            }
        }

        bool oneIsAlreadySelected = false;
        for (int i = 0; i < carSkins.Length; i++)
        {
            // A skin is written as selected only if it is selected and active, and the skin just
            // before it was not written as selected.
            bool b = carSkins[i].isSelected && carSkins[i].isActive && !oneIsAlreadySelected;
            oneIsAlreadySelected = b;

            _data.carSkins.Add(new CarSkinData(
                carSkins[i].isPurchased, 
                b, 
                carSkins[i].id));
        }

        return _data;
    }

    /// <summary>
    /// Writes the current state as JSON under the player ID (the local one by default) and
    /// fullName. Creates the table or row when missing and saves the database each time.
    /// </summary>
    public void saveData(string playerId = "")
    {
        if (playerId == string.Empty)
        {
            playerId = PlayerLocalData.ID;
        }

        MGDataTable table = MGData.db.getTable("player_car");

        // Create table and save, if not exists..
        if (table == null)
        {
            table = new MGDataTable("player_car");

            MGRow row = new MGRow();
            MGCell cell = new MGCell("player_car_player_id", playerId);
            row.addCell(cell);
            cell = new MGCell("player_car_car_name", fullName);
            row.addCell(cell);
            cell = new MGCell("player_car_car_data", LitJson.JsonMapper.ToJson(getData()));
            row.addCell(cell);

            table.addRow(row);

            MGData.db.addTable(table);
            MGData.Save(MGData.db);
        }
        else
        {
            MGRow row = table.getRow(new MGCell[] { new MGCell("player_car_player_id", playerId), new MGCell("player_car_car_name", fullName) });

            if (row != null)
            {
                // getData runs before serialising; on the instance's first call it may first read
                // the stored row back into memory.
                row.getCell("player_car_car_data").value = LitJson.JsonMapper.ToJson(getData());

                MGData.Save(MGData.db);
            }
            else
            {
                row = new MGRow();
                MGCell cell = new MGCell("player_car_player_id", playerId);
                row.addCell(cell);
                cell = new MGCell("player_car_car_name", fullName);
                row.addCell(cell);
                cell = new MGCell("player_car_car_data", LitJson.JsonMapper.ToJson(getData()));
                row.addCell(cell);

                table.addRow(row);
                MGData.Save(MGData.db);

            }
        }
    }

    /// <summary>
    /// Returns maxSpeed of the last upgraded engine component up to the stored upgradedIndex, or
    /// _maxSpeed if none is upgraded. For example, upgradedIndex 2 with components 0–2 upgraded at
    /// 40, 55 and 70 gives 70.
    /// </summary>
    public float getEngineMaxSpeed(float _maxSpeed = 10.0f)
    {
        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[0].upgradedIndex + 1; i++) // Engine always has upgrades index 0, starts with 0
            {
                if (componentList.groups[0].components[i].isUpgraded)
                {
                    _maxSpeed = componentList.groups[0].components[i].maxSpeed;
                }
            }
        }

        return _maxSpeed;
    }

    public CarComponent getRandomEngineMaxSpeedComponent(ref float positionInPercent)
    {
        int index = getComponentRandomIndex(0, ref positionInPercent); // Engine always has upgrades index 0, starts with 0

        return componentList.groups[0].components[index];
    }


    /// <summary>
    /// Same as getEngineMaxSpeed, except that only components flagged both upgraded and default
    /// count.
    /// </summary>
    public float getEngineDefaultMaxSpeed(float _maxSpeed = 10.0f)
    {
        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[0].upgradedIndex + 1; i++) // Engine always has upgrades index 0, starts with 0
            {
				if (componentList.groups[0].components[i].isUpgraded && componentList.groups[0].components[i].isDefault)
				{
                    _maxSpeed = componentList.groups[0].components[i].maxSpeed;
                }
            }
        }

        return _maxSpeed;
    }

    /// <summary>
    /// Picks a random component index in a group. defaultIndex is the last component that is both
    /// upgraded and default; minItems is the position before the first locked component after index
    /// 0. Integer Random.Range excludes its upper bound, so defaultIndex 0 with the first lock at 4
    /// (minItems 3) yields 0, 1 or 2. positionInPercent maps the result onto 0..1 over that range.
    /// </summary>
    public int getComponentRandomIndex(int groupIndex,ref float positionInPercent)
    {
		int defaultIndex = 0;
		int minItems = 0;
		CarData data = getData();

		int i;
		int j;
		bool lockedFound = false;

		if(data.componentUpgrades.Count > 0)
        {            
			for(i = 0, j = componentList.groups[groupIndex].components.Length; i < j; i++)
            {
				if(componentList.groups[groupIndex].components[i].isUpgraded && componentList.groups[groupIndex].components[i].isDefault)
                {
                    defaultIndex = i;                    
                }

				if(i != 0 && !lockedFound && componentList.groups[groupIndex].components[i].isLocked)
                {
					minItems = i - 1;
					lockedFound = true;
                }                
            }
        }

		UnityEngine.Debug.LogError(displayName +" : " + componentList.groups[groupIndex].category + " : upgraded index: " + (data.componentUpgrades[groupIndex].max + 1) + " Range:" + defaultIndex.ToString() + "," + minItems.ToString());

		int index = UnityEngine.Random.Range(defaultIndex,minItems);

        positionInPercent = Calculator.Map(index,defaultIndex, minItems,0f,1f);

        return index;
    }

    /// <summary>
    /// offest shifts which component supplies the grip, clamped to the group. With the last
    /// upgraded component at 2 in a four-component group, offset 1 and offset 5 both read index 3,
    /// and offset -5 reads 0. With no upgrades the grip stays 1.
    /// </summary>
    public float getGrip(int offest = 0)
    {
        float _grip = 1.0f; // default and min value

        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[1].upgradedIndex + 1; i++) // Gripupgrade index is 1
            {
                if (componentList.groups[1].components[i].isUpgraded)
                {
                    int itemIndex = i + offest;

                    if (itemIndex > componentList.groups[1].components.Length - 1)
                    {
                        itemIndex = componentList.groups[1].components.Length - 1;
                    }

                    if (itemIndex < 0)
                    {
                        itemIndex = 0;
                    }
                    _grip = componentList.groups[1].components[itemIndex].grip;
                }
            }
        }

        return _grip;
    }

    public CarComponent getRandomGripComponent(ref float positionInPercent)
    {
        int index = getComponentRandomIndex(1, ref positionInPercent);

        return componentList.groups[1].components[index];
    }

    /// <summary>
    /// Friction of the last upgraded grip component, or 1.95 when none is upgraded; this getter
    /// takes no offset.
    /// </summary>
    public float getGripFriction()
    {
        float _friction = 1.95f; // default and min value

        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[1].upgradedIndex + 1; i++) // Gripupgrade index is 1
            {
                if (componentList.groups[1].components[i].isUpgraded)
                {
                    _friction = componentList.groups[1].components[i].friction;
                }
            }
        }

        return _friction;
    }

    /// <summary>
    /// Same offset and clamping as getGrip, applied to group 3, with 23.5 when nothing is upgraded.
    /// </summary>
    public float getEngineMotorMax(int offest = 0)
    {
        float _motorMax = 23.5f; // default and min value        
        
        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[3].upgradedIndex + 1; i++) // EngineMotor upgrade index is 3
            {
                if (componentList.groups[3].components[i].isUpgraded)
                {
                    int itemIndex = i + offest;

                    if (itemIndex > componentList.groups[3].components.Length - 1)
                    {
                        itemIndex = componentList.groups[3].components.Length - 1;
                    }

                    if (itemIndex < 0)
                    {
                        itemIndex = 0;
                    }
                    _motorMax = componentList.groups[3].components[itemIndex].motorMax;
                }
            }
        }

        return _motorMax;
    }

    public CarComponent getRandomEngineMotorMaxComponent(ref float positionInPercent)
    {
        int index = getComponentRandomIndex(3, ref positionInPercent);

        return componentList.groups[3].components[index];
    }

    /// <summary>
    /// Same offset scheme on group 4; with no upgraded item a new NitroProperties is returned.
    /// </summary>
    public NitroProperties getNitroProperties(int offest = 0)
    {
        NitroProperties _nitroProperties = new NitroProperties();

        CarData _data = getData();

        if (_data.componentUpgrades.Count > 0)
        {
            for (int i = 0; i < _data.componentUpgrades[4].upgradedIndex + 1; i++) // NitroProperties upgrade index is 4
            {
                if (componentList.groups[4].components[i].isUpgraded)
                {
                    int itemIndex = i + offest;

                    if (itemIndex > componentList.groups[4].components.Length - 1)
                    {
                        itemIndex = componentList.groups[4].components.Length - 1;
                    }

                    if (itemIndex < 0)
                    {
                        itemIndex = 0;
                    }
                    _nitroProperties = componentList.groups[4].components[itemIndex].nitroProperties;
                }
            }
        }

        return _nitroProperties;
    }

    public CarComponent getRandomNitroPropertiesComponent(ref float positionInPercent)
    {
        int index = getComponentRandomIndex(4, ref positionInPercent);

        return componentList.groups[4].components[index];
    }

    /// <summary>
    /// Each getter calls getData on its own, so CarData is rebuilt five times, while the stored row
    /// is read at most once per instance.
    /// </summary>
    public int getHP()
    {
        return calcHP(
            mass,
            getEngineMaxSpeed(),
            getEngineMotorMax(),
            getGrip(),
            getGripFriction(),
            getNitroProperties().duration
        );
    }

    /// <summary>
    /// Horsepower from mass and a plain sum of the five stats; the int cast truncates the result
    /// toward zero.
    /// </summary>
    public int calcHP(float mass, float EngineMaxSpeed, float EngineMotorMax, float Grip, float GripFriction, float NitroDuration)
    {
        return (int)Calculator.EngineHorsepower(mass, EngineMaxSpeed + EngineMotorMax + Grip + GripFriction + NitroDuration);
    }

    /// <summary>
    /// Returns the first skin that is both selected and active. If none is, getFirstActiveSkin
    /// selects the first active skin, marks it purchased and saves. An empty array returns null
    /// without saving.
    /// </summary>
    public CarSkin getSelectedCarSkin()
    {
        CarSkin selected_skin = null;
        for (int i = 0; i < carSkins.Length; i++)
        {
            if (carSkins[i].isSelected && carSkins[i].isActive)
            {
                selected_skin = carSkins[i];
                break;
            }
        }

        if (selected_skin == null && carSkins.Count() != 0)
        {
            //For some reason there is no selected skin, need to either select already purchased skin or get some default skin
            return getFirstActiveSkin();
        }

        return selected_skin;
    }

    /// <summary>
    /// Saves even when no skin is active, and returns null in that case.
    /// </summary>
    private CarSkin getFirstActiveSkin()
    {
        CarSkin skin = null;

        for (int i = 0; i < carSkins.Length; i++)
        {
            if (carSkins[i].isActive)
            {
                skin = carSkins[i];
                carSkins[i].isSelected = true;
                carSkins[i].isPurchased = true;
                break;
            }
        }

        saveData(PlayerLocalData.ID);

        return skin;
    }

    /// <summary>
    /// Will select this skin as used, while others will be reset
    /// </summary>
    public bool SelectCarSkin(CarSkin _skin)
    {
        // Skins are matched by reference. Other skins are cleared even when _skin is not found,
        // but the state is saved only on a match, so a miss leaves every skin unselected in memory
        // only.
        bool skinHasBeenFound = false;

        for (int i = 0; i < carSkins.Length; i++)
        {
            if (carSkins[i] == _skin)
            {
                carSkins[i].isSelected = true;
                skinHasBeenFound = true;
            }
            else
            {
                carSkins[i].isSelected = false;
            }
        }

        if (skinHasBeenFound)
        {
            saveData(PlayerLocalData.ID);
        }

        return skinHasBeenFound;
    }


    /// <summary>
    /// Returns the last active skin with this id, since the loop does not stop at a match; a null
    /// or empty id is logged and gives null.
    /// </summary>
    public CarSkin getCarSkinById(string id)
    {
        CarSkin skin = null;

        

        if (id != null && id != string.Empty)
        {
            for (int i = 0; i < carSkins.Length; i++)
            {
                if (carSkins[i].id == id && carSkins[i].isActive)
                {
                    skin = carSkins[i];
                }
            }
        }
        else
        {
            
            UnityEngine.Debug.Log("car doesn't have a skin");
        }

        return skin;
    }

    public bool isCarSkinDefault(CarSkin _skin)
    {
        if (_skin != null && _skin.isActive && _skin.isDefault)
        {
            return true;
        }
        return false;
    }

    public CarSkin getDefaultCarSkin()
    {
        CarSkin skin = null;
        
        for (int i = 0; i < carSkins.Length; i++)
        {
            if (carSkins[i].isActive && carSkins[i].isDefault)
            {
                skin = carSkins[i];
                break;
            }
        }

        return skin;
    }

    /// <summary>
    /// Any skin, active or not. Random.Range(0, Length) excludes Length, and an empty array makes
    /// the index out of range.
    /// </summary>
    public CarSkin getRandomCarSkin()
    {
        return carSkins[UnityEngine.Random.Range(0, carSkins.Length)];
    }
}

public class PriceAttribute : PropertyAttribute
{
    public PriceAttribute(){}
}

/// <summary>
/// Amounts for each currency, with an optional percentage discount. The discounted values use
/// integer maths: cash 1200 at 15 gives 1200 - 180 = 1020, and cash 999 at 15 gives 999 - 149 = 850
/// because 14985 / 100 truncates.
/// </summary>
[System.Serializable]
public class Price
{
    public Currency currency;

    public int freeFuelTime;

    [HideInInspector]
    public int discount;

    public int cash = 1200;
    public int gold = 20;
    public int researchPoints = 50;
    
    public Token token;
    public int tokenAmount;

    public string carName = string.Empty;

    public string skinCarName = string.Empty;
    public string skinID = string.Empty;

    public int discountedCash { get { return cash - cash * discount / 100; } }
    public int discountedGold { get { return gold - gold * discount / 100; } }

    /// <summary>
    /// Zeroes each amount that the chosen currency does not cover: CashAndGold clears only
    /// researchPoints, and All keeps all three. Token fields are not touched.
    /// </summary>
    public void checkCurrency()
    {
        switch(currency)
        {
            case Currency.Cash:
                gold = 0;
                researchPoints = 0;
                break;

            case Currency.Gold:
                cash = 0;
                researchPoints = 0;
                break;

            case Currency.ResearchPoints:
                cash = 0;
                gold = 0;
                break;

            case Currency.CashAndGold:
                researchPoints = 0;
                break;

            case Currency.CashAndResearchPoints:
                gold = 0;
                break;

            case Currency.GoldAndResearchPoints:
                cash = 0;
                break;

            case Currency.All:
                break;
        }
    }
}
