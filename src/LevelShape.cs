using UnityEngine;

///<summary>
/// One shape of the shapeshifter.
///</summary>
public class LevelShape
{
    public GameObject shapeGO { get; private set; }

    public LevelShape(GameObject shapeGO)
    {
        this.shapeGO = shapeGO;
    }
}
