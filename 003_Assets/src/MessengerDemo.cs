using UnityEngine;

public class MessengerDemo : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Messenger.AddListener<string,int,bool>("TestReceive",TestReceive);
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.A)){
			Messenger.Broadcast("TestReceive","hello",233,true);
		}
	}

	public void TestReceive(string s,int i,bool b){
		print("string:"+s+",int:"+i+",bool:"+b);
	}
}
