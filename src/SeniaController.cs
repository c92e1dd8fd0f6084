/*
 * Character controller that adds nothing to CharacterControllerBase.
 */
using UnityEngine;

public class SeniaController : CharacterControllerBase
{
}
