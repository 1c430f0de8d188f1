using UnityEngine;

/// <summary>
/// The owned level of one piece of equipment; level 0 means not bought.
/// </summary>
public class UserEquipmentData
{
    public int equipmentId;
    public int level;

    /// <summary>
    /// インスタンス化
    /// </summary>
    /// <param name="_equipmentId"></param>
    /// <param name="_level"></param>
    public UserEquipmentData(int _equipmentId, int _level)
    {
        equipmentId = _equipmentId;
        level = _level;
    }
}
