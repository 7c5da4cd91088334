/*
 * A hand card type that adds nothing to AbstractHandCard.
 */
using UnityEngine;

public class ReloadHandCard : AbstractHandCard {
}
