/*
 * One member row in the clan profile. It finds the enclosing ClanProfileWindow when it wakes and
 * passes its button transform and user to that window, which opens the member context menu.
 */
using UnityEngine;
using TMPro;

public class ClanUserCard : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI number;
    [SerializeField]
    private TextMeshProUGUI level;
    [SerializeField]
    private TextMeshProUGUI userName;
    [SerializeField]
    private TextMeshProUGUI power;
    [SerializeField]
    private TextMeshProUGUI glory;

    private User curUser;
    private ClanProfileWindow clanProfile;

    private void Awake()
    {
        clanProfile = GetComponentInParent<ClanProfileWindow>();
    }

    public void SetCard(User userInfo)
    {
        curUser = userInfo;

        // The row number is the sibling index plus 1, so it follows the order in the hierarchy
        // rather than any data field.
        number.text = (transform.GetSiblingIndex() + 1).ToString();
        level.text = userInfo.level.ToString();
        userName.text = userInfo.name;
        power.text = userInfo.power.ToString();
        glory.text = userInfo.glory.ToString();
    }

    public void ShowContextMenu(Transform buttonTransform)
    {
        clanProfile.SetContextPos(buttonTransform, curUser);
    }
}
