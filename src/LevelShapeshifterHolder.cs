/*
 * Prepares the shapeshifter for each level and play. A level's shapes are collected in
 * selectedlevelShapes, SetShapeList shows only those among the target's children, and
 * EnterGameplayMode moves the target to the placeholder and makes it transformable. Callers
 * subscribe to and unsubscribe from the pass event, GamePlayPhysics.onEnterGoal, through this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

///<summary>
/// Holds the shapeshifter (target) and its place in the level (placeholder).
///</summary>
public class LevelShapeshifterHolder
{
    private GameObject targetGO;
    private GameObject placeholderGO;
    private GamePlayPhysics physics;

    public Dictionary<string, GameObject> allShapeGoDict { get; private set; }
    public List<LevelShape> selectedlevelShapes { get; private set; }

    public LevelShapeshifterHolder(GameObject targetGO, GameObject placeholderGO)
    {
        this.targetGO = targetGO;
        this.placeholderGO = placeholderGO;
        physics = targetGO.GetComponent<GamePlayPhysics>();

        allShapeGoDict = new Dictionary<string, GameObject>();
        selectedlevelShapes = new List<LevelShape>();

        for (int i = 0; i < targetGO.transform.childCount; i++)
        {
            GameObject shapeGO = targetGO.transform.GetChild(i).gameObject;
            // When two children share a name, the later child replaces the earlier one in the
            // dictionary.
            allShapeGoDict[shapeGO.name] = shapeGO;
        }
    }

    public void ClearSelectedShapes()
    {
        selectedlevelShapes.Clear();
    }

    public void AddSelectedShapes(LevelShape shape)
    {
        selectedlevelShapes.Add(shape);
    }

    //the selected shapes become the target's.
    public void SetShapeList()
    {
        foreach (GameObject shapeGO in allShapeGoDict.Values)
        {
            // A shape stays shown only if some selected LevelShape holds that very object; for
            // example, selecting just Square hides Circle and Triangle.
            shapeGO.SetActive(selectedlevelShapes.Any(shape => shape.shapeGO == shapeGO));
        }
    }

    public void SetLocalPosition(Vector3 pos)
    {
        placeholderGO.transform.localPosition = pos;
    }

    public RESULT EnterGameplayMode()
    {
        // With no selected shape the target is left as it is and FAIL is returned.
        if (selectedlevelShapes.Count == 0)
        {
            return RESULT.FAIL;
        }

        targetGO.transform.localPosition = placeholderGO.transform.localPosition;
        targetGO.SetActive(true);
        physics.isTransformable = true;

        return RESULT.SUCCESS;
    }

    public void QuitGameplayMode()
    {
        physics.isTransformable = false;
        targetGO.SetActive(false);
    }

    public void SubscribeOnPassEvent(Action onPass)
    {
        physics.onEnterGoal += onPass;
    }

    public void UnsubscribeOnPassEvent(Action onPass)
    {
        physics.onEnterGoal -= onPass;
    }
}
