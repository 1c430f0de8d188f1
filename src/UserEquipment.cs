/*
 * Stores equipment levels in PlayerPrefs under USER_EQUIPMENT_{id} keys and derives attack and
 * money bonuses from them. GetUserEquipments reads ids 1 through 6 through GetUserEquipment. Both
 * bonus methods add the matching level row of each loaded Equipment asset to a base of 1, and
 * SetEquipmentBuy raises one stored level by one.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UserEquipment
{
    /// <summary>
    /// GetUserEquipments reads ids 1 up to and including this value.
    /// </summary>
    private int maxEquipment = 6;

    public List<UserEquipmentData> GetUserEquipments()
    {
        var userEquipments = new List<UserEquipmentData>();
        for (var index = 1; index <= maxEquipment; index++)
        {
            var userEquipmentData = GetUserEquipment(index);
            userEquipments.Add(userEquipmentData);
        }

        return userEquipments;
    }

    public UserEquipmentData GetUserEquipment(int equipmentId)
    {
        // The first read writes level 0, so the key exists even before any purchase.
        if (!PlayerPrefs.HasKey($"USER_EQUIPMENT_{equipmentId}"))
        {
            PlayerPrefs.SetInt($"USER_EQUIPMENT_{equipmentId}", 0);
        }

        var level = PlayerPrefs.GetInt($"USER_EQUIPMENT_{equipmentId}");
        var userEquipmentData = new UserEquipmentData(equipmentId, level);
        return userEquipmentData;
    }

    public int GetUserEquipmentAttack()
    {
        var userEquipments = GetUserEquipments();
        // Starts at 1: if only equipment 2 is at level 3 and that row's attack is 5, the result is
        // 6.
        var attack = 1;
        foreach (var userEquipment in userEquipments)
        {
            // Equipment 1 adds nothing to either bonus.
            if (userEquipment.equipmentId != 1)
            {
                var equipment = (Equipment)Resources.Load($"Equipment/Equipment{userEquipment.equipmentId}");
                if (userEquipment.level != 0)
                {
                    var e = equipment.equipmentLevels.FirstOrDefault(x => x.level == userEquipment.level);
                    attack += e.attack;
                }
            }
        }

        return attack;
    }

    public int GetUserEquipmentMoney()
    {
        var userEquipments = GetUserEquipments();
        // Same sum as the attack bonus, using each level row's money value instead.
        var money = 1;
        foreach (var userEquipment in userEquipments)
        {
            if (userEquipment.equipmentId != 1)
            {
                var equipment = (Equipment)Resources.Load($"Equipment/Equipment{userEquipment.equipmentId}");
                if (userEquipment.level != 0)
                {
                    var e = equipment.equipmentLevels.FirstOrDefault(x => x.level == userEquipment.level);
                    money += e.money;
                }
            }
        }

        return money;
    }

    public void SetEquipmentBuy(int equipmentId)
    {
        var userEquipmentData = GetUserEquipment(equipmentId);
        // Reading through GetUserEquipment first means an id never bought goes from 0 to 1.
        PlayerPrefs.SetInt($"USER_EQUIPMENT_{equipmentId}", userEquipmentData.level + 1);
    }
}
