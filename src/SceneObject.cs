using UnityEngine;

/// <summary>
/// An object as the player sees it: its icon, and its GameObject's name.
/// </summary>
public class SceneObject : MonoBehaviour
{
    public Sprite icon;
}
