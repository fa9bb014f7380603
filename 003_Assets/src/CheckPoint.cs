/*
 * Declares a ComponentBase subclass that adds no members of its own.
 */
using UnityEngine;

public class CheckPoint : ComponentBase
{

}
