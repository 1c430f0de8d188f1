/*
 * Caches the money total from the PlayerPrefs key USER_MONEY when constructed; SetMoney adds an
 * amount and UseMoney subtracts one, and each saves the new cached total.
 */
using UnityEngine;

public class UserMoney
{
    public int money;

    public UserMoney()
    {
        money = this.GetMoney();
    }

    public void SetMoney(int money_)
    {
        this.money += money_;
        PlayerPrefs.SetInt("USER_MONEY", this.money);
    }

    public void UseMoney(int money_)
    {
        this.money -= money_;
        PlayerPrefs.SetInt("USER_MONEY", this.money);
    }

    public int GetMoney()
    {
        // The first call writes 0, so a new player starts with no money.
        if (!PlayerPrefs.HasKey("USER_MONEY"))
        {
            PlayerPrefs.SetInt("USER_MONEY", 0);
        }

        return PlayerPrefs.GetInt("USER_MONEY");
    }
}
