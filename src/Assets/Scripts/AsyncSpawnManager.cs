using UnityEngine;
using System;
using RestSharp;
using ZalreLia.Utilities;
using EVP;

[System.Serializable]
public class MaxSpeedFilterOptions {
    public float minAmplifier;
    public float maxAmplifier = 1f;
    public float steps = .1f;

    public int postUpgradeResetSteps = 5; //Oyuncu araba upgrade ettiğinde, default olarak kaç adım geri atılsın.
    public int difficultyUpStepsMultiplayerMax = 5; //Oyuncu race kazandığı zaman, default steps'leri ile birlikte kaç adım yukarı çıkabilir
    public int difficultyDownStepsMultiplayerMax = 1; //Oyunucu race kaybettiği zaman, default steps'leri ile birlikte kaç adım aşağı inebilir.

    public float higherCarPowerThreshold; //widens options to select faster cars

    /// <summary>
    /// The window is always range wide and slides with position. With max speed 200, position 0.3
    /// and range 10, min is 193 and max is 203.
    /// </summary>
    public float getMinValue (float _maxSpeed, float _position, float range) {
        return (_maxSpeed - (range - (_position * range)));
    }

    public float getMaxValue (float _maxSpeed, float _position, float range) {
        return (_maxSpeed + (_position * range));
    }

    /// <summary>
    /// Gives 0 at minAmplifier and 1 at maxAmplifier; a position outside them falls outside 0..1.
    /// </summary>
    public float getPercent (float _position) {
        return Calculator.Map(_position, this.minAmplifier, this.maxAmplifier, 0, 1);
    }
}

[System.Serializable]
public class AsyncSpawnPoint {
    public Transform spawnPoint;
    public StraightPoints pathStartPoint;
    public GameObject UIIndicatorPrefab;
    public Color uiIndicatorColor = Color.yellow;
}

[System.Serializable]
public class FilterSheet {
    public float maxSpeed;

    public float maxSpeedMinRange;
    public float maxSpeedMaxRange;
    public float gripMinRange;
    public float gripMaxRange;
    public float frictionMinRange;
    public float frictionMaxRange;
    public float steeringDampingMinRange;
    public float steeringDampingMaxRange;
    public float accelerationMinRange;
    public float accelerationMaxRange;

    /// <summary>
    /// Used as the range for getMaxValue, i.e. how far the search may go above the default max
    /// speed.
    /// </summary>
    public float MaxSpeedFilterRange = 10;
}
