using UnityEngine;
using System.Collections;

// This script handles automatic destruction of GameObjects with a particle system when it finishes playing.
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
  // If true, the GameObject will be deactivated upon effect completion. If false, destroyed.
  public bool OnlyDeactivate;

  // Starts the process of checking if the particle system is alive upon enabling the GameObject.
  void OnEnable()
  {
    // Disabling a GameObject stops its coroutines, so the check is started again on every enable.
    StartCoroutine("CheckIfAlive");
  }

  // Coroutine that continuously checks if the particle system is alive at intervals of 0.5 seconds.
  IEnumerator CheckIfAlive()
  {
    ParticleSystem ps = GetComponent<ParticleSystem>();

    while(ps != null)
    {
      // Waiting before the first check gives the system half a second to start emitting, so it is
      // not destroyed at once.
      yield return new WaitForSeconds(0.5f);
      // With true, child particle systems must also have finished.
      if(!ps.IsAlive(true))
      {
        if(OnlyDeactivate)
        {
          this.gameObject.SetActive(false);
          break;
        }
        else // Destroy upon completion.
        {
          GameObject.Destroy(this.gameObject);
          break;
        }
      }
    }
  }
}
