using UnityEngine;

public class TextModifTest : MonoBehaviour {
    [SerializeField] private TextDecorator.TextMods[] modif;

    // Use this for initialization
    void Start () {
       // Prints the result of applying the modifications selected in the inspector to a fixed
       // sample string.
       print( TextController.ApplyModifications ("HelloString", modif));
    }

    // Update is called once per frame
    void Update () {

    }
}
