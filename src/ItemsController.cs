/*
 * Computes item-line spacing and right padding from the hero item window's level row width and
 * shares them through static accessors. The values exist only after this Awake has run, because
 * the instance is set there.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemsController : MonoBehaviour {

    private static ItemsController instance;

    private float spaceAmount;//Space between cells
    [Header("Hero Item Window")]
    [SerializeField]
    private RectTransform levelRecttransform;
    [SerializeField]
    private HorizontalLayoutGroup levelLayout;

    //Right padding values for horisontal layot of items level
    private int[] rightPaddingElems = new int[4];

    public static float SpaceAmount { get { return instance.spaceAmount; } }

    public static int GetRightOffset(int elemsCont) {
        // The index is 4 minus the count: a full line of 4 uses entry 0, and a line of 1 uses
        // entry 3.
        return instance.rightPaddingElems[4 - elemsCont];
    }

    void Awake() {
        instance = this;
        InitLineSpaces();
    }

    void InitLineSpaces() {
        this.rightPaddingElems[0] = this.levelLayout.padding.left;
        var levelLineSize = Mathf.Abs(this.levelRecttransform.sizeDelta.x);
        // Four cells 86 wide plus left padding on both sides; the rest is split into three gaps.
        // For example, width 500 and padding 10 give (500 - 344 - 20) / 3 ≈ 45.33.
        this.spaceAmount = (levelLineSize - 4 * 86 - 2 * rightPaddingElems[0]) / 3;
       
        for (int i = 1; i < 4; i++) {
            // With i cells missing, the right padding covers what 4-i cells, 3-i gaps and the left
            // padding leave. With the numbers above, i=1 gives 500 - 258 - 90.67 - 10 = 141.33,
            // truncated to 141.
            rightPaddingElems[i] = (int)(levelLineSize - (4 - i) * 86 - (3 - i) * spaceAmount - this.rightPaddingElems[0]);
        }
    }
}
