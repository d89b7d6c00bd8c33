using UnityEngine;

using TMPro;

	/// <summary>
	/// A Simple script to recreate the Mass Effect full text reveal effect.
	/// </summary>
	public class TextReveal : MonoBehaviour {
	
		/// <summary>
		/// The reference to the TextMeshPro component.
		/// </summary>
		private TextMeshProUGUI _textMeshPro;
		
		/// <summary>
		/// The total number of characters for the TextReveal.
		/// </summary>
		private int _totalCharacters;

		/// <summary>
		/// The time between each letter is revealed.
		/// </summary>
		public float TimeBetweenLetters = 0.01f;

		/// <summary>
		/// The start delay before the text reveals.     
		/// </summary>
		public float StartDelay;
	
		/// <summary>
		/// Sets whether or not the text is currently revealing.
		/// </summary>
		private bool _isRevealing;
		
		/// <summary>
		/// Current time for this frame.
		/// </summary>
		private float _time;

		/// <summary>
		/// The current text in the text mesh object.
		/// </summary>
		private string _currentText;
	

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start () {
			// Needs a TextMeshProUGUI on the same object. The reveal starts at once from whatever
			// text it holds.
			_textMeshPro = GetComponent<TextMeshProUGUI>();
			textChanged();
		}
		
		/// <summary>
		/// Update this instance.
		/// </summary>
		void Update () {
			// Any text change, even one made directly on the TextMeshPro component, restarts the
			// reveal from zero.
			if(_currentText != _textMeshPro.text) {
				textChanged();
			}
			else if (_isRevealing && ((Time.time - _time) > TimeBetweenLetters)){
				_time = Time.time;
				_textMeshPro.maxVisibleCharacters++;
				
				if(_textMeshPro.maxVisibleCharacters >= _totalCharacters) {
					_isRevealing = false;
				}
			}
		}
		
		/// <summary>
		/// The textChanged is used to reset the reveal effect.
		/// </summary>
		private void textChanged() {
			_textMeshPro.maxVisibleCharacters = 0;
			_currentText = _textMeshPro.text;
			_totalCharacters = _currentText.Length;
			// Setting _time in the future holds back the first letter. With StartDelay 1 and
			// TimeBetweenLetters 0.01, it appears about 1.01 s later.
			_time = Time.time + StartDelay;
			_isRevealing = true;
		}

		/// <summary>
		/// Gets or sets the text.
		/// </summary>
		/// <value>The text.</value>
		public string text {
			get {
				return _textMeshPro.text;
			}
			set {
				// Before Start runs the component is not cached, so the setter does nothing.
				if(_textMeshPro!=null) {
					_textMeshPro.text = value;
					textChanged();
				}
			}
		}
	}
