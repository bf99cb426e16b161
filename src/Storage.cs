/*
 * Scene component holding shared sprites, reached through a static Singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class Storage : MonoBehaviour
{
    public static Singleton<Storage> Instance = new Singleton<Storage>();
    public Sprite   cityCaptured;
    public Sprite[] circleSprites;
}
