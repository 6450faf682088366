/*
 * Lights the goal's entry glow when the shapeshifter enters, and offers a coroutine that turns the
 * glow off after a delay.
 */
using System.Collections;
using UnityEngine;

public class Goal : MonoBehaviour
{
    #region Data Region
    public GameObject entryGlowGO;
    #endregion

    /// <summary>
    /// The last Awake sets this, and HideEntryGlowCoroutine reads the glow through it.
    /// </summary>
    private static Goal instance;

    void Awake()
    {
        instance = this;
    }

    //the engine's trigger: the shapeshifter enters the goal.
    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<GamePlayPhysics>() != null)
        {
            entryGlowGO.SetActive(true);
        }
    }

    public static IEnumerator HideEntryGlowCoroutine(float wait)
    {
        yield return new WaitForSeconds(wait);

        instance.entryGlowGO.SetActive(false);
    }
}
