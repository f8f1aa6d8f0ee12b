/*
 * Shows a body's name, description and stat radar chart. The six stat vertices animate from their
 * current positions to the body's values over half a second. The background polygon is set up
 * once, on first use, and each UpdateGraph call stops any running animation before starting a new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI.Extensions;
using LorsaRio.AssetBundles;

public class UIMainLobbyCharacterGraph : thelab.mvc.View<MainLobbyApplication>
{
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private UIPolygon _backgroundGraph;
    [SerializeField] private UIPolygon _statGraph;

    private bool _backgroundInitialized;
    
    private BodyInformation _bodyInfo;

    public void UpdateGraph(int bodyId)
    {
        _bodyInfo = app.model.GameData.GetBodyInfo(bodyId);

        // An unknown body id leaves the previous text and graph untouched.
        if (_bodyInfo == null)
        {
            return;
        }

        _title.text = _bodyInfo.Name;
        _description.text = _bodyInfo.Description;

        StopAllCoroutines();         
        StartCoroutine(AnimateGraph());
    }

    private IEnumerator AnimateGraph()
    {
        if (!_backgroundInitialized)
        {
            // Seven distances for six sides, with the last repeating the first to close the shape.
            // The background is drawn collapsed, then at full size one frame later.
            _backgroundGraph.DrawPolygon(6, new float[7], 270);
            _backgroundGraph.SetAllDirty();
            _backgroundGraph.Rebuild(UnityEngine.UI.CanvasUpdate.PreRender);
            yield return null;

            _backgroundGraph.DrawPolygon(6, new float[] {1f, 1f, 1f, 1f, 1f, 1f, 1f}, 270);
            _backgroundGraph.SetAllDirty();
            _backgroundGraph.Rebuild(UnityEngine.UI.CanvasUpdate.PreRender);
            
            _backgroundInitialized = true;
        }

        // Starting from the current distances lets an interrupted animation continue smoothly
        // toward the new target.
        var originalValues = (float[])_statGraph.VerticesDistances.Clone();
        float[] targetValues = new float[7];

        targetValues[0] = _bodyInfo.GraphAttackPower;
        targetValues[1] = _bodyInfo.GraphAttackRange;
        targetValues[2] = _bodyInfo.GraphAttackSpeed;
        targetValues[3] = _bodyInfo.GraphAttackExtent;
        targetValues[4] = _bodyInfo.GraphKnockback;
        targetValues[5] = _bodyInfo.GraphCollisionSize;
        targetValues[6] = targetValues[0];


        float duration = 0.5f;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            for (int i = 0; i < targetValues.Length; i++)
            {
                // t / duration runs from 0 up to just under 1; for example, the values are halfway
                // at t = 0.25 s.
                _statGraph.VerticesDistances[i] = Mathf.Lerp(originalValues[i], targetValues[i], t / duration);
            }

            _statGraph.SetAllDirty();
            _statGraph.Rebuild(UnityEngine.UI.CanvasUpdate.PreRender);
            yield return null;
        }

        // The last frame of the loop stops short of the duration, so the targets are set at the end.
        targetValues.CopyTo(_statGraph.VerticesDistances, 0);
        _statGraph.SetAllDirty();
        _statGraph.Rebuild(UnityEngine.UI.CanvasUpdate.PreRender);
    }
}
