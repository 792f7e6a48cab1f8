/*
 * Runs one cell of the boards grid. It instantiates the board's prefab as a preview, gives it a
 * separate shader when the player does not own the board, enlarges it when selected and reports
 * clicks through Clicked. Initialize builds the preview once; UpdateUI looks the board up in the
 * player's settings and drives IsOwned and the active-board marker. Scooter previews have their
 * steer mesh reshaped right after they are created.
 */
using UnityEngine;

public class MainMenuBoardsListItem : MonoBehaviour
{   
    #region Variables

    public Transform boardPivot     = null;
    public Transform scooterPivot   = null;
    public GameObject ownedPivot    = null;

    public GameObject isActiveBoardPivot = null;

    public Shader notOwnedShader    = null;

    public Transform selectedScalePivot = null;

    public System.Action<MainMenuBoardsListItem> Clicked;

    Board board                     = null;
    
    Shader originalShader           = null;
    
    bool isOwned                    = false;
    bool isSelected                 = false;
    
    private Game game               = null;
    private GameObject boardObject  = null;
    private BoardDefinition boardDefinition = null;

    /// <summary>
    /// Material made by UpdateIsOwned, destroyed before the next one is made.
    /// </summary>
    Material material               = null;

    #endregion

    /// <summary>
    /// Needs boardDefinition already set; the preview goes under the skateboard or scooter pivot,
    /// and the first renderer's shader is kept as the owned shader.
    /// </summary>
    private void CreateBoardMesh()
    {
        boardObject = (GameObject)Instantiate(boardDefinition.prefab);
        boardObject.transform.parent = (boardDefinition.boardClass == BoardDefinition.BoardClass.Skateboard) ? boardPivot : scooterPivot;
        boardObject.transform.localPosition = Vector3.zero;
        boardObject.transform.localRotation = Quaternion.identity;
        boardObject.transform.localScale = Vector3.one;
        
        NGUITools.SetLayer(boardObject, gameObject.layer);
        MeshRenderer[] renderers = boardObject.GetComponentsInChildren<MeshRenderer>(true);
        for (int index = 0; index < renderers.Length; index++)
        {           
            originalShader = renderers[index].sharedMaterial.shader;
            break;
        }
        
        if (boardDefinition.boardClass == BoardDefinition.BoardClass.Scooter)
        {
            ModifyScooterObject(boardObject);
        }
    }


    /// <summary>
    /// Depth-first search of t's descendants, not t itself, returning the first one with exactly
    /// that name, or null.
    /// </summary>
    Transform FindTransform(Transform t, string name)
    {
        foreach (Transform child in t)
        {
            if (child.name == name)
                return child;

            Transform r = FindTransform(child, name);

            if (r != null)
                return r;
        }

        return null;
    }

    public void Initialize(Game game, BoardDefinition boardDefinition)
    {
        this.game = game;
        this.boardDefinition = boardDefinition;

        CreateBoardMesh();
    }

    void ModifyScooterObject(GameObject scooter)
    {             
        Transform steer = FindTransform(scooter.transform, "Steer");
        if (steer != null)
        {
            MeshFilter mf = steer.gameObject.GetComponent<MeshFilter>();
            if(mf != null)
            {
                // Reading MeshFilter.mesh gives this instance its own copy of the mesh, so the
                // prefab's shared mesh is left as it is.
                Mesh mesh = mf.mesh;
                Vector3[] verts = mesh.vertices;
                float flattenZ = 0.170457f;
                float ringRadius = 0.02112871f;

                for(int i = 0; i < verts.Length; i++)
                {
                    // Vertices at or beyond flattenZ on z are flattened to that plane and pulled
                    // onto a ring of radius ringRadius around the z axis.
                    if(verts[i].z >= flattenZ)
                    {
                        verts[i].z = flattenZ;
                    
                        Vector2 xy = new Vector2(verts[i].x, verts[i].y);
                        xy.Normalize();
                        xy *= ringRadius;
                        
                        verts[i].x = xy.x;         
                        verts[i].y = xy.y;
                    }
                }
                // The edited array must be assigned back, because mesh.vertices returns a copy and
                // changing that copy alone does not alter the mesh.
                mesh.vertices = verts;
                mf.mesh = mesh;                
            }
        }
    }

    public void OnClicked()
    {
        if (Clicked != null)
        {
            Clicked(this);
        }
    }

    public BoardDefinition BoardDefinition
    {
        get
        {
            return boardDefinition;
        }
    }

    /// <summary>
    /// The old material is destroyed, and a new one with the owned or not-owned shader copies
    /// properties and texture from the first renderer and is then shared by all renderers.
    /// </summary>
    private void UpdateIsOwned()
    {        
        if(material != null)
        {
            Destroy(material);
            material = null;
        }

        material = new Material(isOwned
                                ? originalShader
                                : notOwnedShader);

        NGUITools.SetLayer(boardObject, gameObject.layer);
        MeshRenderer[] renderers = boardObject.GetComponentsInChildren<MeshRenderer>(true);        
        for(int index = 0; index < renderers.Length; index++)
        {
            material.CopyPropertiesFromMaterial(renderers[index].sharedMaterial);
            material.mainTexture = renderers[index].sharedMaterial.mainTexture;
            break;
        }        
        for(int index = 0; index < renderers.Length; index++)
        {
            renderers[index].sharedMaterial = material;
        }        
    }

    public bool IsOwned
    {
        get
        {
            return isOwned;
        }
        set
        {
            // Each set rebuilds the material, even when the value does not change.
            isOwned = value;
            UpdateIsOwned();
        }
    }

    public bool IsSelected
    {
        get
        {
            return isSelected;
        }
        set
        {
            isSelected = value;
            // A selected item's scale pivot is enlarged to 1.2; otherwise it is reset to one.
            selectedScalePivot.localScale = (isSelected)?Vector3.one*1.2f : Vector3.one;
        }
    }

    public void UpdateUI()
    {
        // A board counts as owned when the player's settings hold an entity for this definition;
        // the active marker shows when that entity is the current board.
        board = game.Director.UserSettings.Boards.GetEntityFromDefinition(boardDefinition);
        IsOwned = board != null;
        
        isActiveBoardPivot.SetActive(board == game.Director.UserSettings.Boards.Current);        
    }
}
