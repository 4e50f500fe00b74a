/*
 * Records a fixed tutorial garage scene name as the preview scene whenever clicked.
 */
using UnityEngine;

public class SetPreviewData : MonoBehaviour
{
	private void OnClick()
	{
		GameManager.previewSceneData.SceneName = "Garage2_Tutorial";
	}
}
