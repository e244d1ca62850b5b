/*
 * CardEffect is a base component with virtual hooks, and GetStunned does nothing here.
 */
using UnityEngine;

namespace Cards
{
    public class CardEffect : MonoBehaviour
    {
        public virtual CardEffect GetCard()
        {
            return new CardEffect();
        }

        public virtual void GetStunned()
        {
            
        }
    }
}
