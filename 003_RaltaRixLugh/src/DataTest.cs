using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

using RaltaRix.Lugh.Binding;


public class DataTest : MonoBehaviour
{

    public IDataSource source01
    {
        get
        {
            return _source01.value;
        }
    }

    public IDataSource source02
    {
        get
        {
            return _source02.value;
        }
    }

    public IDataSourceProxy _source01;
    public IDataSourceProxy _source02;

    [ContextMenu("TEST")]
    public void Test()
    {
        Debug.Log(source01.root["maps"].Get<object>());
        var hook = source02.root["saveIdx"];
        Debug.Log(hook.Get<int>());
        hook.Set(5);
        Debug.Log(hook.Get<int>());
    }

}
