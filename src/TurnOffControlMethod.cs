/*
 * Deactivates its GameObject, first playing the named Animator state when one is set.
 */
using UnityEngine;

public class TurnOffControlMethod : MonoBehaviour 
{

    [SerializeField]
	private string turnOffAnimation = string.Empty;

	private void TurnOff()
	{
		if(turnOffAnimation.Length>0)
		{
			this.gameObject.GetComponent<Animator>().Play(turnOffAnimation);
		}
		this.gameObject.SetActive(false);
	}
}
