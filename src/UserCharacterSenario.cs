/*
 * Stores a status number per character and scenario in PlayerPrefs, under keys that contain the
 * character id and the scenario id. Missing keys are written as 0 when read.
 * UserCharacterLevel.SetAttack sets a scenario to 1 when a level that has one is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class UserCharacterSenarioData
{
    public int senarioId;
    public int status;

    /// <summary>
    /// インスタンス化
    /// </summary>
    /// <param name="_senarioId"></param>
    /// <param name="_status"></param>
    public UserCharacterSenarioData(int _senarioId, int _status)
    {
        senarioId = _senarioId;
        status = _status;
    }
}

public class UserCharacterSenario
{
    private Character character;
    /// <summary>
    /// Scenario ids 1 through this value are listed by GetUserCharacterSenarios, so it returns six
    /// entries.
    /// </summary>
    private int maxSenario = 6;

    public UserCharacterSenario(Character _character)
    {
        character = _character;
    }

    public List<UserCharacterSenarioData> GetUserCharacterSenarios()
    {
        List<UserCharacterSenarioData> userCharacterSenarioDatas = new List<UserCharacterSenarioData>();
        for (int i = 1; i <= maxSenario; i++)
        {
            UserCharacterSenarioData userCharacterSenarioData = GetUserCharacterSenario(i);
            userCharacterSenarioDatas.Add(userCharacterSenarioData);
        }
        return userCharacterSenarioDatas;
    }

    /// <summary>
    /// Reading has a side effect: an absent key is created with status 0.
    /// </summary>
    public UserCharacterSenarioData GetUserCharacterSenario(int senarioId)
    {
        if (!PlayerPrefs.HasKey(string.Format("USER_CHARA_SENARIO_{0}_{1}", character.id, senarioId)))
        {
            PlayerPrefs.SetInt(string.Format("USER_CHARA_SENARIO_{0}_{1}", character.id, senarioId), 0);
        }

        int status = PlayerPrefs.GetInt(string.Format("USER_CHARA_SENARIO_{0}_{1}", character.id, senarioId));
        return new UserCharacterSenarioData(senarioId, status);
    }

    public void SetUserCharacterSenario(int senarioId, int status)
    {
        PlayerPrefs.SetInt(string.Format("USER_CHARA_SENARIO_{0}_{1}", character.id, senarioId), status);
    }
}
