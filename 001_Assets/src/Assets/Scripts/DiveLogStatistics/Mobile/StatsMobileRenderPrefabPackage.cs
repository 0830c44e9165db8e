using UnityEngine;

namespace Assets.Scripts.DiveLogStatistics.Mobile
{
    /// <summary>
    /// What the mobile statistics view builds its category cards from: the card prefab (a
    /// StatCategoryView) and the parent the cards are laid out under.
    /// </summary>
    public class StatsMobileRenderPrefabPackage : MonoBehaviour
    {
        public GameObject StatsCategoryPrefab;
        public Transform StatsCategoryParent;
    }
}
