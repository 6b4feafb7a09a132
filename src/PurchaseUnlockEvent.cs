/*
 * Empty CitrusGameEvent subtype that adds no fields or behavior of its own.
 */
using UnityEngine;
using CitrusFramework;

public class PurchaseUnlockEvent : CitrusGameEvent {
}
