/*
 * Plain record pairing a name with a starting vertical position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BorderInfo
{
    public string name;
    public float initPosY;
}
