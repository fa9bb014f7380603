/*
 * Callback interface that receives either a picked world position or a picked component.
 */
using UnityEngine;

public interface IParametersSelectRequester
{
    void GetSelectPosition(Vector3 position);

    void GetSelectComponent(ComponentBase component);
}
