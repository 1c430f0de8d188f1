/*
 * Stores a scenario box's id and status, both filled by EventLibraryManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class SenarioParam : MonoBehaviour
{
    [SerializeField]
    public int senarioId = 0;
    [SerializeField]
    public int status = 0;
}
