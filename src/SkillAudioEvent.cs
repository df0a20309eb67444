/*
 * Holds an inspector-set pairing of a skill audio code and an event.
 */
using UnityEngine;
using AudioSystem;

public class SkillAudioEvent : MonoBehaviour
{
	public SkillAudioEventCode eventCode;
	public AudioEvent audioEvent;
}
