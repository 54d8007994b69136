/*
 * Sizes the background grid to the scene when it wakes, and sets up two half-scene overlays whose
 * look depends on the current room type. The grid is scaled to the scene, centred on it at depth
 * GRID_Z_POSITION, and its texture tiling is set to the scene size, so the texture repeats once
 * per world unit. For example, with sceneSizeX 100 the grid sits at x 50.
 */
using UnityEngine;

public class ObjectGrid : MonoBehaviour
{
	private const float GRID_Z_POSITION = 3.0f;

    [SerializeField]
    private GameObject leftGrid;
    [SerializeField]
    private GameObject rightGrid;

    private void Awake()
	{
		transform.localScale = new Vector3(Config.sceneSizeX, Config.sceneSizeY);
		transform.localPosition = new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY * 0.5f, GRID_Z_POSITION);
		
		Renderer rend = GetComponent<Renderer>();
		rend.material.mainTextureScale = new Vector2(Config.sceneSizeX, Config.sceneSizeY);

        // The overlays read transform.localPosition.x, so the grid must be placed first. Each
        // overlay is half the scene wide and centred a quarter of the scene from the middle: with
        // sceneSizeX 100, that is x 25 and x 75. Its depth is 0.1 less than the grid's.
        if (GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.SOCCER ||
            GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.PAYLOAD)
        {
            leftGrid.transform.localScale = new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY);
            leftGrid.transform.localPosition = new Vector3(transform.localPosition.x - 0.25f * Config.sceneSizeX, Config.sceneSizeY * 0.5f, GRID_Z_POSITION - 0.1f);

            rightGrid.transform.localScale = new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY);
            rightGrid.transform.localPosition = new Vector3(transform.localPosition.x + 0.25f * Config.sceneSizeX, Config.sceneSizeY * 0.5f, GRID_Z_POSITION - 0.1f);

            leftGrid.SetActive(true);
            rightGrid.SetActive(true);
        }
        else if(GameManager.GM.CurrentRoom.type == MasterServerCommand.RoomType.CTF)
        {
            Material leftMat = leftGrid.GetComponent<Renderer>().material;
            Material rightMat = rightGrid.GetComponent<Renderer>().material;
            // Both overlays get the same gradient texture, and the alpha of both colours is set to
            // 0.78.
            Texture gradient = Resources.Load("Texture/gradient") as Texture;

            leftMat.SetTexture("_MainTex", gradient);
            rightMat.SetTexture("_MainTex", gradient);

            Color leftColor = leftMat.GetColor("_Color");
            leftColor.a = 0.78f;
            leftMat.SetColor("_Color", leftColor);

            Color rightColor = rightMat.GetColor("_Color");
            rightColor.a = 0.78f;
            rightMat.SetColor("_Color", rightColor);

            // The negative X scale mirrors the left overlay, so its gradient runs the other way
            // from the right one.
            leftGrid.transform.localScale = new Vector3(-(Config.sceneSizeX * 0.5f), Config.sceneSizeY);
            leftGrid.transform.localPosition = new Vector3(transform.localPosition.x - 0.25f * Config.sceneSizeX, Config.sceneSizeY * 0.5f, GRID_Z_POSITION - 0.1f);

            rightGrid.transform.localScale = new Vector3(Config.sceneSizeX * 0.5f, Config.sceneSizeY);
            rightGrid.transform.localPosition = new Vector3(transform.localPosition.x + 0.25f * Config.sceneSizeX, Config.sceneSizeY * 0.5f, GRID_Z_POSITION - 0.1f);

            leftGrid.SetActive(true);
            rightGrid.SetActive(true);
        }
        else
        {
            // In any other room type, both overlays stay hidden.
            leftGrid.SetActive(false);
            rightGrid.SetActive(false);
        }
	}
}
