using UnityEngine;

public class UIManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}

	public void StartGame ()
	{
		Application.LoadLevel ("PlayGame");
	
	}
}
