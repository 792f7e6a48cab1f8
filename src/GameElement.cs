/*
 * Places a game element by type id. When the base instantiator asks for a prefab, the prefab is
 * looked up in GameElementDatabase, the stored id is rewritten to the database's ID, and the
 * GameObject is renamed after the prefab. Once an instance is created, its GameElementTraits
 * component is cached for gizmo drawing.
 */
using UnityEngine;

public class GameElement : Instantiator2
{
  [SerializeField]
  [HideInInspector]
  protected string typeId;
	

  #region Accessors
  public GameElementTraits GameElementTraits
  {
    get
    {
      return gameElementTraits;
    }
  }
	
  public GameObject Instance
  {
    get
    {
      return GetInstance();
    }
  }
	
  private GameElementTraits gameElementTraits;

  public string TypeId
  {
    get
    {
      return typeId;
    }

    set
    {
      typeId = value;
    }
  }
  #endregion
	
  #region Private Methods
  /// <summary>
  /// Returns null for an empty id or one the database does not know, leaving typeId unchanged in
  /// both cases.
  /// </summary>
  protected override GameObject GetPrefab ()
  {
    if (string.IsNullOrEmpty(typeId))
    {
      return null;
    }
	
    GameElementDatabase.GameElementType elementType = GameElementDatabase.GetDatabase().GetElementType(typeId);
	
    // ensureg consistency between typeId and the elementType
    if (elementType == null)
    {
      return null;
    }
    typeId = elementType.ID;
	
    if (gameObject != null)
    {
      gameObject.name = elementType.Prefab.name;
    }
	
    return elementType.Prefab;
  }
  #endregion
	
  #region Unity
  private void OnDrawGizmos()
  {
    if (gameElementTraits != null)
    {
      gameElementTraits.HandleDrawGizmo();
    }
  }
	
  private void OnDrawGizmosSelected()
  {
    if (gameElementTraits != null)
    {
      gameElementTraits.HandleDrawGizmoSelected();
    }
  }
	
  /// <summary>
  /// An instance without GameElementTraits leaves the cache null, and the gizmo handlers then draw
  /// nothing.
  /// </summary>
  protected override void PrefabInstanceCreated (GameObject instance)
  {
    gameElementTraits = instance.GetComponent<GameElementTraits>();
    if (gameElementTraits != null)
    {
      gameElementTraits.PrefabCreated();
      gameElementTraits.RefreshHelpers();
    }
  }
  #endregion
}
