using UnityEngine;

/// <summary>
/// Effects that clean themselves up: the object goes Delay seconds after it starts.
/// </summary>
public class DestroyMe : MonoBehaviour
{
	public float	Delay = 1;

	private void Start()
	{
		Destroy(gameObject, Delay);
	}
}
