/*
 * DongHoa is a class in the spell card namespace with no members.
 */
using Cards;
using UnityEngine;

namespace Play_Field.Spell_Cards
{
    public class DongHoa 
    {
    
    
    }
}
