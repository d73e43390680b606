/*
 * Makes T a single component that survives scene loads. The instance property creates it on demand
 * on a shared, persistent GameObject, and Awake destroys any other copy. Static fields exist once
 * per closed type, so each T has its own instance and quit flag while all of them share that one
 * GameObject.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviourをSingleton化するための拡張クラス.他のクラスは、このクラス"Singleton"を継承する。
/// @code
/// public class MyClass : Singleton<MyClass> {}
///
/// // @aが""MonoBehaviourでおk
/// MyClass a = MyClass.instance;
/// @endcode
///
/// シーンチェンジしても消える事はない＆シーンチェンジをまたいで使用する事も出来ます。\n
/// 新しいシーンが来る度に古いシーンからMyClassを持ってくる必要はなく、一つのものを使いまわします。
/// </summary>
/// <typeparam name="T">Singleton化したいクラス名</typeparam>
public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
	protected Singleton()
	{
	}
	
	public static readonly string dontDestroyObjectName = "DontDestroyObject";
	
	private static T mInstance;

	public static bool isApplicationQuit = false;

	public static T instance
	{
		get
		{
			if(mInstance == null)
			{
                if (isApplicationQuit)
                {
                    return null;
                }

				GameObject go = GameObject.Find(dontDestroyObjectName);
				if(go == null)
				{
					go = new GameObject(dontDestroyObjectName);
				}
				// AddComponent runs Awake immediately. Awake finds this object by name, registers
				// the component, marks the object persistent and calls init, all before this
				// assignment.
				mInstance = go.AddComponent<T>();
			}
			return mInstance;
		}
	}
	
	void OnApplicationQuit()
	{
		isApplicationQuit = true;
	}

	public void Awake()
	{
		if(mInstance == null)
		{
			GameObject dontDestroyObject = GameObject.Find(dontDestroyObjectName);
			if(dontDestroyObject != gameObject)
			{
				Debug.LogError("================ Error!!! =================");
				Destroy (gameObject);
				return;
			}
			mInstance = this as T;
			gameObject.name = dontDestroyObjectName;
			DontDestroyOnLoad(gameObject);
			init();
		}
		else
		{
			// For a second copy, its GameObject is destroyed unless it is the shared one, and the
			// component itself is always removed.
			if(mInstance.gameObject != gameObject)
			{
				Destroy (gameObject);
			}
			Destroy(this);
		}
	}
	
	public virtual void init(){
		
	}
}
