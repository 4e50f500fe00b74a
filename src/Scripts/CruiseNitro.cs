/*
 * Manages a consumable nitro charge drawn from the player's stored list of nitro level indices.
 * reset asks GetNewNitro for the highest stored level and arms it. start consumes that entry,
 * writes the list back to the player and runs the boost for the level's duration. update subtracts
 * Time.deltaTime from the boost time and then the cooldown, and calls reset to arm the next
 * charge. With infinite nitro the player's fixed level is used and nothing is removed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
[Serializable]
public class CruiseNitro {

  public bool _ready = false;
  public bool _isOn = false;
  public bool _executed = false;
  
  public float _cooldownTime = 0;
  public float _nitroTime = 0;

  public float cooldown = 15f;

  public List<NitroLevel> levels = new List<NitroLevel>();

  public bool isReady{
    get{ return _ready; }
  }
  public bool isExecuted{
    get{ return _executed; }
  }
  public bool isOn{
    get{ return _isOn; }
  }

  public NitroLevel selectedNitroLevel = null;

  int bestIndex;
  private List<int> carNitroList = new List<int>();
  public float maxSpeedBoost {
	  get {
		  return selectedNitroLevel != null ? selectedNitroLevel.maxSpeedBoost : 0;
	  }
  }
  public float motorMaxBoost {
	  get {
		  return selectedNitroLevel != null ? selectedNitroLevel.motorMaxBoost : 0;
	  }
  }
  public float gripBoost {
	  get {
		  return selectedNitroLevel != null ? selectedNitroLevel.gripBoost : 0;
	  }
  }


  
  public void start() {
    if( selectedNitroLevel != null && !_executed ) {
      _ready = false;
      _executed = true;
      _isOn = true;

      _cooldownTime = cooldown;
      _nitroTime = selectedNitroLevel.duration;

        // bestIndex comes from the last GetNewNitro, so the removed entry is the one whose level
        // was selected; the Count check skips removal if the list has fewer entries.
        if (!GameManager.Player.infiniteNitro)
        {
            if (carNitroList.Count > bestIndex)
            {
                carNitroList.RemoveAt(bestIndex);
            }

            GameManager.Player.nitro_car = carNitroList;
        }
    }
    else {
      _ready = false;
      _executed = false;
      _isOn = false;
      
      reset();
    }

  }

  public int GetNewNitro()
  {
        carNitroList = GameManager.Player.nitro_car;

        if (GameManager.Player.infiniteNitro)
        {
            selectedNitroLevel = levels[GameManager.Player.infiniteNitroLevel];
            return GameManager.Player.infiniteNitroLevel;
        }

        int bestNitro = -1;

        // Strict greater-than keeps the first of equal values: for [1, 3, 3] the result is level 3
        // at index 1. Stored values index levels, so each must be below levels.Count.
        if (carNitroList.Count > 0)
        {
            for (int i = 0; i < carNitroList.Count; i++)
            {
                if (carNitroList[i] > bestNitro)
                {
                    bestNitro = carNitroList[i];
                    bestIndex = i;
                }
            }
        }

        if (bestNitro > -1)
        {
            selectedNitroLevel = levels[bestNitro];
            return bestNitro;
        }
        else
        {
            selectedNitroLevel = null;
            return -1;
        }
  }

  public void stop() {
    _nitroTime = 0;

    _isOn = false;
  }

  public void reset() {

    GetNewNitro();

    if( selectedNitroLevel != null ) {
      _ready = true;
      _executed = false;
      _isOn = false;
			
      _nitroTime = 0;
      _cooldownTime = 0;
    }
    else {
      _ready = false;
      _executed = false;
      _isOn = false;

      _nitroTime = 0;
      _cooldownTime = 0;
    }
  }
	
  public int progressValue {
    get {
      // Percentage of boost time left: 2.5 s of a 5 s duration gives 50.
      return selectedNitroLevel != null ? (int)(_nitroTime * 100 / selectedNitroLevel.duration) : 0;
    }
  }

  public void update() {

    if( _nitroTime > 0 ) {
      _nitroTime -= Time.deltaTime;
    }
    else {
      _nitroTime = 0;
      _isOn = false;
    }

    // The decrement can push _nitroTime below zero; the else branch above clamps it to 0 on the
    // next call, and only then does the exact == 0 test let the cooldown run. Once the cooldown
    // reaches zero after a used boost, reset arms the next charge.
    if( _cooldownTime > 0 && _nitroTime == 0 ) {
      _cooldownTime -= Time.deltaTime;
    }
    else if( _cooldownTime <= 0 && _executed ) {
      reset();
    }
  }

  [Serializable]
  public class NitroLevel {
    public float gripBoost;
    public string name = "Level Name";
    public float maxSpeedBoost = 0.5f;
    public float motorMaxBoost = 0.5f;
    public float duration = 5f;
  }
}
