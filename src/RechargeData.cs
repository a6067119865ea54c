/*
 * One recharge offer; price stays null until a local price is set.
 */
using UnityEngine;

public class RechargeData {

    public int id;
    public float rmb;
    public int coins;
    public string desc;
    public string coinPath;
    public string productid;
    public string price = null;
}
