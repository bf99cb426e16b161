/*
 * One row of the tournament table showing name, wins, losses and trophies. The place number comes
 * from the row's position among its siblings, so member order sets the place.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeagueItem : MonoBehaviour
{
    public Text name;
    public Text wins;
    public Text loses;
    public Text rating;
    public Text position;
    public Image circel;

    public void UpdateData(ServerResponces.TournamenMember data)
    {
        name.text = data.user_model.name;
        wins.text = data.attacks_won.ToString();
        loses.text = data.attacks_lose.ToString();
        rating.text = data.user_model.trophies.ToString();

        int pos = (this.transform.GetSiblingIndex() + 1);
        this.position.text = pos.ToString();

        // Places 1 to 3 get the circle sprite at index place - 1. Other places keep their sprite
        // but are hidden with alpha 0.
        if (pos < 4)
        {
            circel.sprite = Storage.Instance.Get.circleSprites[pos - 1];
        }

        circel.color = new Color(1, 1, 1, pos < 4 ? 1 : 0);
    }
}
