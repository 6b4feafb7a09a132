/*
 * Holds inspector-set drop entries, each a node setup with a weight defaulting to 100.
 */
using UnityEngine;

public class GameDroppingSet : MonoBehaviourEx {

    [System.Serializable]
    public class DropProp
    {
        public PuzzleNodeInstance.NodeInitProp Prop;
        public float ForceWeight = 100;
    }
	public DropProp[] Drops;
}
