/*
 * Event object that carries one planet id through the Citrus game event system.
 */
using UnityEngine;
using CitrusFramework;

public class RemoveGreyScaleEvent : CitrusGameEvent
{
    public int PlanetId;

    public RemoveGreyScaleEvent(int planetId)
    {
        PlanetId = planetId;
    }
}
