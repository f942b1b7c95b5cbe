/*
 * SetUp creates the ScriptInstantiator once and keeps it across runs. TearDown needs SetUp to have
 * run first, and it destroys whatever the instantiator created.
 */
using UnityEngine;

public class TestBase
{
    protected ScriptInstantiator ScriptInstantiator { get; private set; }

    [SetUp]
    public virtual void SetUp()
    {
        if (ScriptInstantiator == null)
        {
            ScriptInstantiator = new ScriptInstantiator();
        }
    }

    [TearDown]
    public virtual void TearDown()
    {
        ScriptInstantiator.CleanUp();
    }
}
