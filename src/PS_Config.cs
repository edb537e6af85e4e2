/*
 * Holds the walk speed that PS_AI divides agent velocity by.
 */
using UnityEngine;

public static class PS_Config
{
    public static float walkSpeed = 1.5f;
}
