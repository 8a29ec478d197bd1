using UnityEngine;


public class TextMeshLookat : MonoBehaviour {
	
	public TextMesh tm;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
		tm.transform.LookAt(Camera.main.transform);
		tm.transform.Rotate(0, 180, 0);
	}
	
	public void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		tm.text = info.sender.name;
	}
}
