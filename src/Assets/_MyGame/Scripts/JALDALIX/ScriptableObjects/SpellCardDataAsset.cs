/*
 * SpellCardDataAsset is an asset type, creatable from the editor's asset menu, that specializes
 * DataAsset for SpellCardData.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewSpellCardData", menuName = "ScriptableObjects/Card Data/Spell")]
    public class SpellCardDataAsset : DataAsset<SpellCardData>
    { }
}
