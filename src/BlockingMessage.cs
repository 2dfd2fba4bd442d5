/*
 * TutorialMessage subtype that adds no members and inherits all its behavior.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlockingMessage : TutorialMessage
{
}
