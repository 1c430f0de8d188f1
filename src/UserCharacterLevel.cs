/*
 * Keeps a character's level and remaining HP in PlayerPrefs under keys that contain the character
 * id. The constructor loads them, seeding level 1 and level 1's HP on first use. SetAttack
 * subtracts damage and moves up one level once HP falls to zero or below. The last entry in the
 * character's level list is the cap.
 */
using UnityEngine;
using System.Linq;

public class UserCharacterLevel
{
    public int level;
    public int hp;
    public int maxHp;

    private Character character;

    /// <summary>
    /// maxHp comes from the current level's entry, while hp is the saved value, so it may be lower.
    /// </summary>
    public UserCharacterLevel(Character _character)
    {
        character = _character;
        level = GetLevel();
        hp = GetHp();
        CharacterLevel characterLevel = character.characterLevels.FirstOrDefault(x => x.level == level);
        maxHp = characterLevel.hp;
    }

    /// <summary>
    /// Depends on the level list's order, because the last entry counts as the top level.
    /// </summary>
    public bool IsLastCharacterLevel()
    {
        CharacterLevel characterLevel = character.characterLevels.LastOrDefault();
        return level == characterLevel.level;
    }

    /// <summary>
    /// 攻撃力登録
    /// </summary>
    /// <param name="attack"></param>
    public void SetAttack(int attack)
    {
        // At the top level, damage is ignored and nothing is saved.
        if (IsLastCharacterLevel())
        {
            return;
        }
        hp -= attack;
        // Extra damage is dropped. With hp 3 and attack 10, hp becomes -7, the level rises by one
        // and hp resets to that level's full HP. Each call raises the level by at most one.
        if (hp <= 0) // レベルアップ
        {
            level += 1;
            PlayerPrefs.SetInt(string.Format("USER_CHARA_LEVEL_{0}", character.id), level); // 更新

            // 新レベルのHP更新
            CharacterLevel characterLevel = character.characterLevels.FirstOrDefault(x => x.level == level);
            hp = characterLevel.hp;
            maxHp = characterLevel.hp;

            if (characterLevel.senarioId != 0) // シナリオが紐づいてるならシナリオのステータスも解放する
            {
                UserCharacterSenario userCharacterSenario = new UserCharacterSenario(character);
                // Marks the scenario tied to the new level with status 1.
                userCharacterSenario.SetUserCharacterSenario(characterLevel.senarioId, 1);
            }
        }
        // HP is saved on every call below the top level.
        PlayerPrefs.SetInt(string.Format("USER_CHARA_HP_{0}", character.id), hp);
    }

    public int GetLevel()
    {
        if (!PlayerPrefs.HasKey(string.Format("USER_CHARA_LEVEL_{0}", character.id)))
        {
            PlayerPrefs.SetInt(string.Format("USER_CHARA_LEVEL_{0}", character.id), 1);
        }
        return PlayerPrefs.GetInt(string.Format("USER_CHARA_LEVEL_{0}", character.id));
    }

    public int GetHp()
    {
        if (!PlayerPrefs.HasKey(string.Format("USER_CHARA_HP_{0}", character.id)))
        {
            CharacterLevel characterLevel = character.characterLevels.First(x => x.level == 1);
            PlayerPrefs.SetInt(string.Format("USER_CHARA_HP_{0}", character.id), characterLevel.hp);
        }
        return PlayerPrefs.GetInt(string.Format("USER_CHARA_HP_{0}", character.id));
    }
}
