/*
 * Creates a menu object from a prefab at the configured menu depth, keeps it across scene loads
 * and attaches this component.
 */
using UnityEngine;

public class GlobalMenu : MonoBehaviour
{
     public static GameObject createGlobalMenu( GameObject globalMenuPrefab )
     {
        // A missing prefab returns null without instantiating anything.
        if( globalMenuPrefab == null )
        {
            return null;
        }
        GameObject go = Instantiate( 
			globalMenuPrefab, 
			new Vector3( 0f, 0f, Seisyunhime.globalMenuDefaultZ ), 
			Quaternion.identity ) as GameObject;
        DontDestroyOnLoad( go );

		go.AddComponent<GlobalMenu>();
        return go;
     }
}
