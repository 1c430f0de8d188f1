/*
 * Stores an equipment id and level on a GameObject, both 0 by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipmentParam : MonoBehaviour
{
    [SerializeField]
    public int equipmentId = 0;
    [SerializeField]
    public int level = 0;
}
