using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A monster card in the menus: the card's image, with the monster's name under it.
/// </summary>
public class MenuMonsterCardScript : MonoBehaviour
{
    private const string PrefabName = "MenuMonsterCard";

    [SerializeField]
    private Text _nameText;

    public PlayerMonster Monster { get; private set; }

    /// <summary>
    /// Makes a card from its prefab, under the parent when one is given.
    /// </summary>
    public static MenuMonsterCardScript Instantiate(PlayerMonster monster, bool showName, Transform parent, bool interactable)
    {
        GameObject card = Utils.InstantiatePrefab(PrefabName);
        if (parent != null)
        {
            card.transform.SetParent(parent, false);
        }
        MenuMonsterCardScript script = card.GetComponent<MenuMonsterCardScript>();
        script.SetMonster(monster, showName, interactable);
        return script;
    }

    public void SetMonster(PlayerMonster monster, bool showName, bool interactable)
    {
        Monster = monster;
        _nameText.text = monster != null ? monster.Id : "";
        _nameText.gameObject.SetActive(showName);
        GetComponent<Button>().interactable = interactable;
    }
}
