using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PropAnim : MonoBehaviour {

	public List<PropSection> sections = new List<PropSection>(2);
	public PropType type;
	public int previewSection = -1;
	public Vector3 baseProp = Vector3.zero;
	public int playsNum = 0;
	public bool bIsLocal = true;
	public bool bResetOnDeactivate = false;
	public bool bIsRelative = false; 
	protected int _currentSectionID = 0;
	protected PropSection _currentSection = null;
	protected Vector3 _prevProp = Vector3.zero;
	protected int _currentPlay = 0;
	protected float _currentTime = 0.0f;
	protected bool _isFinished = false;
	protected Vector3 _lastProp = Vector3.zero;
	private PropType _lastPropType;
	[HideInInspector]
	public bool hasSetBase = false;
	private SpriteRenderer _spriteRenderer;
	private CanvasGroup _canvasGroup;

	// Use this for initialization
	void Start () 
	{
		GetReferences();
		_lastPropType = type;
		previewSection = -1;
		
		if(!hasSetBase)
		{
			hasSetBase = true;
			baseProp = GetCurrentProp();
		}
		//If the sections are not defined
		if(sections.Count < 1)
		{
			//Initialize an empty section and add it to the list of sections
			sections = new List<PropSection>();
			sections.Add(new PropSection());
		}
		SetSection();
		transform.hasChanged = false;
		//store a reference to the CanvasGroup component on this object
		_canvasGroup = GetComponent<CanvasGroup>();
	}

	void OnDisable()
	{
		if(bResetOnDeactivate)
		{
			//Go back to original state
			_currentSectionID = 0;
			_currentPlay = 0;
			_currentTime = 0.0f;
			_isFinished = false;
			SetSection(0, false);
		}
	}

	//Function to gather references early on
	//In the editor we need to do this later because GetComponent behaves weird with ExecuteInEditMode
	void GetReferences()
	{
		if(type == PropType.SPRITE_ALPHA && _spriteRenderer == null)
		{
			_spriteRenderer = GetComponent<SpriteRenderer>();
		}
		if(type == PropType.CANVAS_ALPHA && _canvasGroup == null)
		{
			_canvasGroup = GetComponent<CanvasGroup>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		GetReferences();
		
		if(!EditorUpdate())
		{
			return;
		}
		
		if(_isFinished)
		{
			return;
		}
		AdvanceTime ();
		
		if(!_isFinished)
		{
			//interpolate between the previous and the current section
			LerpSections(_prevProp, _currentSection.prop, _currentTime / _currentSection.duration, _currentSection.ease);
		}
	}
	
	bool EditorUpdate()
	{
#if UNITY_EDITOR
		if(!Application.isEditor || Application.isPlaying)
		{
			return true;
		}
		
		if(_currentSection == null)
		{
			SetSection();
		}
		if(baseProp != _lastProp || _currentSection.prop != _lastProp || type != _lastPropType)
		{
			if(previewSection == -1)
			{
				SetSection();
			}
			else
			{
				SetSection(previewSection, true);
			}
		}
		
		return false;
#else
		return true;
#endif
	}
	
	void SetSection(int section = 0, bool preview = false)
	{
		if(section < -1)
		{
			section = -1;
		}
		if(section >= sections.Count)
		{
			section = sections.Count - 1;
		}
		if(section == -1)
		{
			_currentSection = null;
			_currentSectionID = 0;
			LerpSections(Vector3.zero, Vector3.zero, 0.0f, EasingFunction.Linear);
		}
		else
		{
			_currentSectionID = section;
			_currentSection = sections[_currentSectionID];
			if(_currentSectionID == 0)
			{
				_prevProp = Vector3.zero;
			}
			else
			{
				_prevProp = sections[_currentSectionID - 1].prop;
			}
			if(preview)
			{
				_currentTime = 1.0f;
			}
			else
			{
				_currentTime = 0.0f;
			}
			LerpSections (_prevProp, _currentSection.prop, _currentTime, _currentSection.ease);
		}
	}
	
	void AdvanceTime()
	{
		_currentTime += Time.deltaTime;
		
		if(_currentTime > _currentSection.duration)
		{
			_currentTime -= _currentSection.duration;
			_currentSectionID++;
			if(_currentSectionID >= sections.Count)
			{
				_currentPlay++;
				if(_currentPlay >= playsNum && playsNum > 0)
				{
					_isFinished = true;
					LerpSections(_prevProp, _currentSection.prop, 1, _currentSection.ease);
				}
				else
				{
					_currentSectionID = 0;
					_prevProp = Vector3.zero;
					_currentSection = sections[_currentSectionID];
				}
			}
			else
			{
				_prevProp = _currentSection.prop;
				_currentSection = sections[_currentSectionID];
			}
		}
	}
	
	void LerpSections(Vector3 prevTransform, Vector3 currentTransform, float t, EasingFunction ease)
	{
		float x = Easings.Interpolate(t, ease);
		SetProp(baseProp + Vector3.Lerp(prevTransform, currentTransform, x));
	}
	
	Vector3 GetCurrentProp()
	{
		switch(type)
		{
		case PropType.POSITION:
			if(bIsLocal)
			{
				return transform.localPosition;
			}
			else
			{
				return transform.position;
			}
		case PropType.ROTATION:
			if(bIsLocal)
			{
				return transform.localRotation.eulerAngles;
			}
			else
			{
				return transform.rotation.eulerAngles;
			}
		case PropType.SCALE:
			return transform.localScale;
		case PropType.CANVAS_ALPHA:
			if(_canvasGroup)
			{
				return new Vector3(_canvasGroup.alpha,0,0);
			}
			else
			{
				return Vector3.zero;
			}
		case PropType.SPRITE_ALPHA:
			if(_spriteRenderer)
			{
				return new Vector3(_spriteRenderer.color.a,0,0);
			}
			else
			{
				return Vector3.zero;
			}
		default:
			return Vector3.zero;
		}
	}
	
	void SetProp(Vector3 prop)
	{
		switch(type)
		{
		case PropType.POSITION:
			if(bIsLocal)
			{ 
				transform.localPosition = prop;
			}
			else
			{
				transform.position = prop;
			}
			break;
		case PropType.ROTATION:
			if(bIsLocal)
			{
				transform.localRotation = Quaternion.Euler(prop);
			}
			else
			{
				transform.rotation = Quaternion.Euler (prop);
			}
			break;
		case PropType.SCALE:
			transform.localScale = prop;
			break;
		case PropType.CANVAS_ALPHA:
			if(_canvasGroup)
			{
				_canvasGroup.alpha = prop.x;
			}
			break;
		case PropType.SPRITE_ALPHA:
			if(_spriteRenderer)
			{
				Color newColor = _spriteRenderer.color;
				newColor.a = prop.x;
				_spriteRenderer.color = newColor;
			}
			break;
		}
	}
	
	[System.Serializable]
	public class PropSection
	{
		
		public Vector3 prop;
		public EasingFunction ease;
		public float duration = 1.0f; //set a default duration of 1 second for each section, since these can be accessed and run from outside
	}
}
