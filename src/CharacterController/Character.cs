/*
 * Plain runtime holder of a character's name and its hp, attack and defense stats.
 */
using UnityEngine;

namespace CharacterController
{
    public class Character
    {
        public string Name { get; set; }
        public int Hp { get; set; }
        public int Atk { get; set; }
        public int Def { get; set; }
    }
}
