/*
 * Declares VoiceManager as a Singleton subclass with no members of its own.
 */
using UnityEngine;

public class VoiceManager : Singleton<VoiceManager>
{
}
