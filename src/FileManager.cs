/*
 * Static helpers that load bytes, Live2D motions, model settings, textures and audio through
 * GlobalObject.Disk. Each loader passes the extension to Disk separately, so the texture and sound
 * loaders strip a trailing ".png" or ".mp3". Motion and model-setting loads log the stack trace
 * and return null on any exception. Sound arrives through a callback.
 */
using UnityEngine;

/// <summary>
/// Asset Bundleなどの素材を読み込む為のクラス
/// </summary>
public class FileManager {
	
	public FileManager(){
	}

	/// <summary>
	/// バイナリデータを読み込む。
	/// </summary>
	/// <returns>The bytes.</returns>
	/// <param name="path">pathは"LWFModel/weaponModel/abc_sord.bytes"という風に指定する場合は、.bytesを省略して登録してください。</param>
	public static byte [] loadBytes( string path ){
		// Disk receives ".bytes" as a separate argument, so callers name "LWFModel/a" for the file
		// "LWFModel/a.bytes".
		return GlobalObject.Disk.LoadBytes( path, ".bytes", false );
	}
	
	public static live2d.Live2DMotion loadAssetsMotion( string path ){
		live2d.Live2DMotion motion=null;
		try
		{
			byte[] mbytes=loadBytes(path);
			motion=live2d.Live2DMotion.loadMotion(mbytes);
		} catch(System.Exception e) {
			Debug.Log(e.StackTrace);
		}
		return motion;
	}

	public static void loadAssetsSound( string path, System.Action<AudioClip> callback){
		if(path.EndsWith(".mp3")){
			// The EndsWith check makes the last ".mp3" the suffix, so "bgm/a.mp3" becomes "bgm/a".
			path = path.Substring( 0, path.LastIndexOf(".mp3") );
		}
		GlobalObject.Disk.LoadAudioClip(path, 
		                                (clip)=>{
			callback(clip);return;
		},".mp3");
	}
	
	public static ModelSettingJson loadAssetsModelSetting( string path ){
		try{
			byte[] bytes= FileManager.loadBytes(path);
			return new ModelSettingJson( bytes );
		}catch(System.Exception e){
			Debug.Log(e.StackTrace);
		}
		return null;
	}
	
	public static Texture2D loadAssetsTexture( string path ){
		
		if( path.EndsWith(".png") ){
			path = path.Substring( 0, path.LastIndexOf(".png") );	
		}
		return GlobalObject.Disk.LoadTexture ( path, ".png", false );
	}
	
	public static void unloadTexture( Texture2D tex ){
		GlobalObject.Disk.UnloadTexture(tex);
	}
}
