/*
 * Fills a container with one item per Sprite found under a Resources path, wiring each item back
 * to this selector and giving it its index. OnItemClick is an empty hook for subclasses, and
 * loading runs on Start unless isAutoLoadOnStart is off.
 */
using UnityEngine;

/// <summary>
/// 图片选择
/// </summary>
public class ImageSelectBase : MonoBehaviour {

	public Transform content;
	public string scanDirectory;
	public GameObject itemPrefab;
	public bool isAutoLoadOnStart = true;

	public virtual void LoadData(){
		print (scanDirectory);
		var sprites = Resources.LoadAll<Sprite>(scanDirectory);
		// Clears existing items first, so reloading does not duplicate them.
		content.RemoveChildren ();
		int index = 0;
		foreach (var sprite in sprites) {
			GameObject go = GameObject.Instantiate (itemPrefab, content);

			var comp =	go.GetComponent<ImageSelectItemBase> ();
			comp.SetMessageTarget (this);
			comp.SetImage (sprite);
			comp.SpecialInit (index);
			comp.Regist ();

			index++;
		}
	}
	public virtual void OnItemClick(ImageSelectItemBase item){
		
	}
	public virtual void Start(){
		if (isAutoLoadOnStart) {
			LoadData ();
		}
	}
}
