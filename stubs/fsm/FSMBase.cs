// Stand-in for the fsm library: a behaviour owning a panel state machine (Init, StartFSM, Tick).
using UnityEngine;

public class FSMBase : MonoBehaviour
{
    [System.NonSerialized] public fsm.Machine stateMachine = new fsm.Machine("fsm");

    public virtual void Init()
    {
        stateMachine = new fsm.Machine(name);
    }

    public void StartFSM()
    {
        stateMachine.Start();
    }

    public void Tick()
    {
        stateMachine.Tick();
    }
}
