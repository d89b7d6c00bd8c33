using System.Globalization;
using UnityEngine;

public class Effect_fire1 : MonoBehaviour
{

    public Transform ParticleSystem;
    private void OnEnable()
    {
        string[] pos = MissionCharacterController.Inst.currentEffectParams;
        Vector3 particlePos = new Vector3(float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture), 0);
        ParticleSystem.localPosition = particlePos;
    }


}
