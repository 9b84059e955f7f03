using UnityEngine;

public class TextInput : MonoBehaviour	{
	//current text is separated in two parts
		/*-left- -insertion point- -right-*/
    private string leftText    = "";
    private string rightText   = "";
	
	void  Update (){
		ProcessKeyboardInput();
		
		// The bar marks the insertion point between the two halves.
		guiText.text = leftText + "|" + rightText;	
	}
	
	/**
	 * handle keyboard imput. Since we are not using InputField,
	 * we have to process left/right arrow keys manualy
	 */
	public void  ProcessKeyboardInput (){
		if(Input.GetKeyDown("left")) {
			if(leftText.Length > 0) {
				//move last character from left part to the right part. 
				/*-left- --right--
				     MOVE TO LEFT : ‹-*/
				rightText = leftText[leftText.Length - 1] + rightText;
				
				//and remove that last character from left part
				leftText = leftText.Substring(0, leftText.Length - 1);
			}
		}
		if(Input.GetKeyDown("right")) {
			if(rightText.Length >0) {
				/*MOVE TO RIGHT : -*›
				-left-  --right-  */
				leftText = leftText + rightText[0];
				// Substring(1, Length - 1) drops only the first character; with length 1 it gives
				// an empty string.
				rightText = rightText.Substring(1, rightText.Length - 1);
			}
		}
		
		//process all keystrokes
		foreach (char c in Input.inputString) {
            switch (c) {
            case '\b':       // backspace character '\b' is represented differently when using different build platforms
                // Backspace deletes the character before the cursor and does nothing at the start
                // of the text.
                if (leftText.Length > 0) {
                    leftText = leftText.Substring(0, leftText.Length - 1);
                }
                break;
			 //no break - all these characters are printable - so they all do the same           
			case '\n':        // Enter
			case '\r':        // Return
			case '\t':        // Tab
			default:          // all other characters
				leftText += c;
                break;
           }
		}
	}
	
}
