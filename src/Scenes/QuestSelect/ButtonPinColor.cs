/*
 * Colors a quest button pin can take; Quest stores one as PinColor.
 */
using UnityEngine;
using Core.Behaviour;

namespace Scenes.QuestSelect {
    public enum ButtonPinColor {
        Blue,
        Green,
        Orange
    }
}
