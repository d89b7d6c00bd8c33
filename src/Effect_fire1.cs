/*
 * On enable, places the particle system at the x and y given by the second and third '|'-separated
 * effect parameters, parsed with invariant culture so '.' is the decimal point.
 */
using System.Globalization;
using UnityEngine;

public class Effect_fire1 : MonoBehaviour
{

    public Transform ParticleSystem;
    private void OnEnable()
    {
        string[] effectParams = MissionCharacterController.Inst.currentEffectParams;
        Vector3 particlePos = new Vector3(float.Parse(effectParams[1], CultureInfo.InvariantCulture), float.Parse(effectParams[2], CultureInfo.InvariantCulture), 0);
        ParticleSystem.localPosition = particlePos;
    }


}
