/*
 * Parameter type for StatusFrameController.setParam, which reads only its localPosition.
 */
using UnityEngine;

public class StatusFrameControllerParam : AbstractPrefabParam
{
}
