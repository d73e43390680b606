using UnityEngine;

/// <summary>
/// Marks the object that holds a Live2D character on a scene. StartTutorialScene keeps a reference
/// to it and drives the character through its Live2DModel.
/// </summary>
public class Live2DParts : MonoBehaviour
{
}
