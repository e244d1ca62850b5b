/*
 * HeroCardDataAsset is an asset type, creatable from the editor's asset menu, that specializes
 * DataAsset for HeroCardData.
 */
using Assets.Core;
using UnityEngine;

namespace JALDALIX
{
    [CreateAssetMenu(fileName = "_aNewHeroCardData", menuName = "ScriptableObjects/Card Data/Hero")]
    public class HeroCardDataAsset : DataAsset<HeroCardData>
    { }
}
