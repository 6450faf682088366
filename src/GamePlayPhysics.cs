using System;
using UnityEngine;

///<summary>
/// On the shapeshifter (target): it can be transformed only in gameplay mode.
///</summary>
public class GamePlayPhysics : MonoBehaviour
{
    public static GamePlayPhysics instance { get; private set; }

    public bool isTransformable { get; set; }

    public event Action onEnterGoal;

    void Awake()
    {
        instance = this;
    }

    //the engine's trigger: a pass ends the play, so it counts once a play.
    void OnTriggerEnter(Collider other)
    {
        if (isTransformable == false || other.GetComponent<Goal>() == null)
        {
            return;
        }

        isTransformable = false;

        if (onEnterGoal != null)
        {
            onEnterGoal();
        }
    }
}
