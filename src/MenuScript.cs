using UnityEngine;

/// <summary>
/// Base of the menus that MenuManager shows.
/// </summary>
public class MenuScript : MonoBehaviour
{
}
