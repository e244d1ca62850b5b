/*
 * NumberCardAsset is an asset type, creatable from the editor's asset menu, that specializes
 * DataAsset for NumberCardData.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewNumberCardData", menuName = "ScriptableObjects/Card Data/Number")]
    public class NumberCardAsset : DataAsset<NumberCardData>
    { }
}
