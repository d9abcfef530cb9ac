/*
 * Draws a texture centered on the transform's x and y in GUI coordinates, rotated by angle degrees
 * about its center. OnGUI recomputes the rectangle on each call so that movement is followed, and
 * restores GUI.matrix so that later GUI drawing is not rotated.
 */
using UnityEngine;

public class RotatableGuiItem : MonoBehaviour
{
	private Rect rect;
	private Vector2 pivot;

	private Vector2 pos = new Vector2(0, 0);
	public Vector2 size = new Vector2(128, 128);

	public Texture2D texture;
	public float angle;

	public Color color;
	public int depth;
	
	void Start()
	{
		UpdateSettings();
	}
	
	private void UpdateSettings()
	{
		pos = new Vector2(transform.position.x, transform.position.y);
		rect = new Rect(pos.x - size.x / 2, pos.y - size.y / 2, size.x, size.y);
		pivot = new Vector2(rect.xMin + rect.width * 0.5f, rect.yMin + rect.height * 0.5f);
	}
	
	void OnGUI()
	{
		GUI.color = color;
		GUI.depth = depth;
		UpdateSettings();
		
		Matrix4x4 matrixBackup = GUI.matrix;
		GUIUtility.RotateAroundPivot(angle, pivot);
		GUI.DrawTexture(rect, texture);
		GUI.matrix = matrixBackup;
	}
}
