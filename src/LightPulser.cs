using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is an optimization for the tutorial-level to pulse all lights in the room.
/// It requires the script to be attached to one object. It will discover lights on it's own using the FindObjectsOfType method.
/// Should not be used for only one light.
/// </summary>
public class LightPulser : MonoBehaviour
{
    public float pulseDelay = 0.5f;
    public float pulseLength = 0.1f;
    public float restValue = .9f;
    public float pulsedValue = 1f;
    
    private Dictionary<Light, float> _lights;
    private bool isPulsed;

    void Start()
    {
        _lights = FindObjectsOfType<Light>().ToDictionary(x => x, x => x.intensity);
    }

    void Update()
    {
        var pulseTime = isPulseTime(Time.time);
        // Intensities are written only when the state flips, not every frame.
        if (pulseTime != isPulsed)
        {
            isPulsed = pulseTime;
            var n = pulseTime ? pulsedValue : restValue;
            foreach(var l in _lights.Keys) l.intensity = _lights[l] * n;
        }
    }

    /// <summary>
    /// Each cycle lasts pulseDelay plus pulseLength, with the pulse at the end. With the defaults
    /// the cycle is 0.6s and it pulses from 0.5s to 0.6s.
    /// </summary>
    private bool isPulseTime(float time)
    {
        var totalDelay = pulseDelay + pulseLength;
        var residual = time % totalDelay;

        return residual > pulseDelay;
    }
}
