/*
 * An empty MonoBehaviour with no fields or methods; attaching it does nothing by itself.
 */
using UnityEngine;

public class ModuleMeshCreator : MonoBehaviour
{

}
