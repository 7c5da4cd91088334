/*
 * Parameter type for StepController.setParam, which reads only its localPosition.
 */
using UnityEngine;

public class StepControllerParam : AbstractPrefabParam
{
}
