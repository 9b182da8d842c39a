/*
 * Toggles the card editor object. Closing the editor also reloads the card collection from JSON
 * through DataManager.
 */
using UnityEngine;

public class Test_EditorPage : MonoBehaviour
{
    public GameObject CardEditor;
    public void OnClick()
    {
        if(CardEditor.activeInHierarchy)
        {
            CardEditor.SetActive(false);
            DataManager.instance.GetCardCollectionFromJson();
        }
        else
        {
            CardEditor.SetActive(true);
        }
    }
}
