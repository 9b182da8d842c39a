/*
 * A GameEvent that carries a card and a count, one unless set.
 */
using UnityEngine;

namespace Manager{
    public class BagIn: GameEvent{
        public CardInfo card;
        public int num = 1;
    }
}
