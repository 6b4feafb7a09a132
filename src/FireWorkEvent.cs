/*
 * Marker event with no fields: subscribers tell it apart by its type alone.
 */
using UnityEngine;
using CitrusFramework;

public class FireWorkEvent : CitrusGameEvent {

}
