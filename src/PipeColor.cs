/*
 * Sets one material of Pipes to the level's pipe color at Start.
 */
using UnityEngine;

public class PipeColor : MonoBehaviour
{
	public Renderer		Pipes;
	public int			MaterialIndex;

	private void Start()
	{
		if (Pipes)
			Pipes.materials[MaterialIndex].color = Level.mInstance.GetPipesColor();
	}
}
