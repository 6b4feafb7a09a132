/*
 * Game event that carries the special pack type, set when it is constructed.
 */
using CitrusFramework;

public class PurchaseCharPackEvent : CitrusGameEvent
{
    public UnityIAPController.SpecialPackType type;
    public PurchaseCharPackEvent(UnityIAPController.SpecialPackType myType)
    {
        type = myType; 
    }
}
