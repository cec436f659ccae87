/*
 * Declares an empty class named Informacion, with no members.
 */
using UnityEngine;

public class Informacion
{
}
