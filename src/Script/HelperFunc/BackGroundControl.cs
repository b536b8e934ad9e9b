/*
 * Scrolls a three-layer parallax background behind the battle camera. Each OnUpdate takes the
 * camera's movement since the last call and shifts the far layer by 0.66 of it and the mid sprites
 * by 0.33, while the focus layer stays in place. On screen these scroll at about a third, two
 * thirds and full camera speed. The far and focus layers are each two tiles that leapfrog each
 * other, and mid sprites that fall behind are moved ahead. BgChange swaps the sprites and calls
 * ResetPositions, which must run before OnUpdate because it sets the selected tiles.
 */
using UnityEngine;

public class BackGroundControl : MonoBehaviour
{
    Transform _transform;
    public Transform[] _bgLayerTransform;
    public Transform[] _midLayerTransform;
    public Transform[] _focusLayerTrasnform;

    public SpriteRenderer[] _bgLayerRenderer;
    public SpriteRenderer[] _midLayerRenderer;
    public SpriteRenderer[] _focusLayerRenderer;

    Vector3 _previousCameraPos;
    Vector3 _currentCameraPos;
    /// <summary>
    /// The tile that currently covers the camera; the other tile of the pair is the one moved ahead
    /// or behind.
    /// </summary>
    Transform _selectedBG;
    Transform _selectedFocus;
    public void Awake()
    {
        _transform = transform;
    }

    public void ResetPositions()
    {
        _transform.position = Vector3.zero;
        // Both are zeroed, so the next OnUpdate measures camera movement from the origin.
        _previousCameraPos = new Vector3(0, 0, 0);
        _currentCameraPos = new Vector3(0, 0, 0);

        // Far tiles start 9 apart and focus tiles 15 apart, matching the jump distances used in
        // OnUpdate.
        _bgLayerTransform[1].localPosition = new Vector3(9, 6.7f, 0);        
        _bgLayerTransform[0].localPosition = new Vector3(0, 6.7f, 0);       

        _selectedBG = _bgLayerTransform[0];

        _focusLayerTrasnform[0].localPosition = new Vector3(0, 0.552f, 0);       
        _selectedFocus = _focusLayerTrasnform[0];
        _focusLayerTrasnform[1].localPosition = new Vector3(15f, 0.552f, 0);       

        for (int i = 0; i < _midLayerTransform.Length; i++)
        {
            // Mid sprites get a random x in -5..15 so they do not line up.
            _midLayerTransform[i].localPosition = new Vector3(Random.Range(-5f, 15f), 3.37962f, 0);
        }
    }

    public void AddMidLayer()
    {

    }

    public void OnUpdate(float dt)
    {
        _previousCameraPos = _currentCameraPos;
        _currentCameraPos = Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos();
        Vector3 deltaCameraPos = _currentCameraPos - _previousCameraPos;

        for (int i = 0; i < 2; i++)
        {
            _bgLayerTransform[i].position = _bgLayerTransform[i].position + (deltaCameraPos * 0.66f);
            // A tile counts as selected when its x is within 3.75 of the camera; if both tiles
            // are, the second one wins.
            if(Mathf.Abs(_bgLayerTransform[i].position.x - Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x) <= 3.75f )
            {
                _selectedBG = _bgLayerTransform[i];
            }
            if (Mathf.Abs(_focusLayerTrasnform[i].position.x - Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x) <= 3.75f)
            {
                _selectedFocus = _focusLayerTrasnform[i];
            }
        }


        for (int i = 0; i < _midLayerTransform.Length; i++)
        {
            _midLayerTransform[i].position = _midLayerTransform[i].position + (deltaCameraPos * 0.33f);          
        }

        for (int i = 0; i < _midLayerTransform.Length; i++)
        {
            // A mid sprite 8 or more units left of the camera is moved 4 to 8 units past the
            // rightmost mid sprite, or past the camera if no sprite is further right.
            if(_midLayerTransform[i].position.x <= Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x -8.0f)
            {
                float rightTarget = Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x;
                for (int j = 0; j < _midLayerTransform.Length; j++)
                {
                    if (_midLayerTransform[j].position.x > rightTarget)
                    {
                        rightTarget = _midLayerTransform[j].position.x;
                    }
                }
                _midLayerTransform[i].position = new Vector3(Random.Range(rightTarget + 4, rightTarget + 8), _midLayerTransform[i].position.y, _midLayerTransform[i].position.z);
            }
        }

        float offset_bg = _selectedBG.position.x - Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x;
        float offset_focus = _selectedFocus.position.x - Singleton.MonoBehaviour<BattleManager>.Instance.GetCameraPos().x;

        Transform unselected_bg = _bgLayerTransform[0];
        Transform unselected_focus = _focusLayerTrasnform[0];


       
        
        for (int i = 0; i < 2 ; i++)
        {
            if(_bgLayerTransform[i] != _selectedBG)
            {
                unselected_bg = _bgLayerTransform[i];
            }
            if (_focusLayerTrasnform[i] != _selectedFocus)
            {
                unselected_focus = _focusLayerTrasnform[i];
            }
        }

        // Once the selected far tile sits 0.75 off the camera, the other tile is placed 9 units
        // away on the side the camera is heading. For example, with the camera at x 10 and the
        // selected tile at 9.2, the offset is -0.8 and the other tile moves to 18.2.
        if (offset_bg <= -0.75f)
        {
            unselected_bg.position = new Vector3(_selectedBG.position.x + 9f, unselected_bg.position.y);
        }
        else if (offset_bg >= 0.75f)
        {
            unselected_bg.position = new Vector3(_selectedBG.position.x - 9f, unselected_bg.position.y);
        }

        // Focus tiles follow the same rule with a 3.75 threshold and a 15-unit jump.
        if (offset_focus <= -3.75f)
        {
            unselected_focus.position = new Vector3(_selectedFocus.position.x + 15f, unselected_focus.position.y);
        }
        else if (offset_focus >= 3.75f)
        {
            unselected_focus.position = new Vector3(_selectedFocus.position.x - 15f, unselected_focus.position.y);
        }


    }

    public void BgChange(Sprite bgLayerImage, Sprite focusLayerImage, Sprite[] midlayerimages)
    {
        // The focus renderers are indexed with the far layer's length, so both arrays must be at
        // least that long.
        for (int i = 0; i < _bgLayerRenderer.Length; i++)
        {
            _bgLayerRenderer[i].sprite = bgLayerImage;
            // A null sprite hides its renderer instead of drawing nothing.
            if (focusLayerImage == null)
            {
                _focusLayerRenderer[i].gameObject.SetActive(false);
            }
            else
            {
                _focusLayerRenderer[i].gameObject.SetActive(true);
            }
            if (bgLayerImage == null)
            {

                _bgLayerRenderer[i].gameObject.SetActive(false);
            }
            else
            {
                _bgLayerRenderer[i].gameObject.SetActive(true);
            }
            _focusLayerRenderer[i].sprite = focusLayerImage;
        }
        

        if (midlayerimages != null) 
        {
            // Renderers beyond the supplied images keep their active state but lose their sprite;
            // a null array hides every mid renderer.
            for (int i = 0; i < _midLayerRenderer.Length; i++)
            {
                if (midlayerimages.Length > i) {
                    _midLayerRenderer[i].gameObject.SetActive(true);
                    _midLayerRenderer[i].sprite = midlayerimages[i];
                } else {
                    _midLayerRenderer[i].sprite = null;
                }                
            }
        } else {
            for (int i = 0; i < _midLayerRenderer.Length; i++)
            {
                _midLayerRenderer[i].gameObject.SetActive(false);
            }
        }

        // Positions are reset after each swap, so a new background always starts from the origin
        // layout.
        ResetPositions();
    }
}
