using UnityEngine;
using System.Collections;

public class LocalizationManager : MonoBehaviour
{
    [HideInInspector]
    public Script missionList;
    public Script defaultMissionList;

    [HideInInspector]
    public Script headlineList;
    public Script defaultHeadlineList;

    [HideInInspector]
    public Script stringTable;
    public Script defaultStringTable;

    [HideInInspector]
    public Script helpText;
    public Script defaultHelpText;

    [HideInInspector]
    public Script credits;
    public Script defaultCredits;

    static string currentLanguage = "English";

    static LocalizationManager instance;
    [HideInInspector]
    public Object[] scripts;
    [HideInInspector]
    public string[] scriptPaths;

    [HideInInspector]
    public string[] validLanguages;

    public static string language{
        get{
            return currentLanguage;
        }
        set{
            get.LoadLanguage(value);
            get.LoadDialogScripts();
        }
    }

    public static LocalizationManager get{
        get{
            return instance;
        }
    }

    void Awake(){
        if(instance != null && instance != this){
            Destroy(gameObject);
        }else{
            #if UNITY_EDITOR
               if (Application.isEditor == true)
               {
                   BuildFileTable();
               }
            #endif
            instance = this;
            DontDestroyOnLoad(this);
            if(PlayerPrefs.GetString("GCP:Language") != ""){
                currentLanguage = PlayerPrefs.GetString("GCP:Language");
            }

            LoadLanguage(currentLanguage);
        }
    }

    public void LoadLanguage(string language){
        if(!LanguageIsValid(language)){
            Debug.LogWarning("The language: " + language + " isn't valid - using \"English\"");
            language = "English";
        }

        PlayerPrefs.SetString("GCP:Language", language);
        currentLanguage = language;

        Script newMissionList = Resources.Load(language+FindPath(defaultMissionList), typeof(Script)) as Script;
        if(newMissionList){
            missionList = newMissionList;
            MissionInfo.SetSourceScript(newMissionList);
        }else{
            missionList = defaultMissionList;
            MissionInfo.SetSourceScript(defaultMissionList);
            Debug.LogWarning("Couldn't find missionList ("+language+FindPath(defaultMissionList)+"), using default");
        }

        Script newHeadlineList = Resources.Load(language+FindPath(defaultHeadlineList), typeof(Script)) as Script;
        if(newHeadlineList){
            headlineList = newHeadlineList;
            ArticleHeadline.SetSourceScript(newHeadlineList);
        }else{
            headlineList = defaultHeadlineList;
            ArticleHeadline.SetSourceScript(defaultHeadlineList);
            Debug.LogWarning("Couldn't find headlineList ("+language+FindPath(defaultHeadlineList)+"), using default");
        }

        Script newStringTable = Resources.Load(language+FindPath(defaultStringTable), typeof(Script)) as Script;
        if(newStringTable){
            stringTable = newStringTable;
            Local.LoadLanguage(newStringTable);
        }else{
            stringTable = defaultStringTable;
            Local.LoadLanguage(defaultStringTable);
            Debug.LogWarning("Couldn't find stringTable ("+language+FindPath(defaultStringTable)+"), using default");
        }

        Script newHelpText = Resources.Load(language+FindPath(defaultHelpText), typeof(Script)) as Script;
        if(newHelpText){
            helpText = newHelpText;
        }else{
            helpText = defaultHelpText;
            Debug.LogWarning("Couldn't find helpText ("+language+FindPath(defaultHelpText)+"), using default");
        }

        Script newCredits = Resources.Load(language+FindPath(defaultCredits), typeof(Script)) as Script;
        if(newCredits){
            credits = newCredits;
        }else{
            credits = defaultCredits;
            Debug.LogWarning("Couldn't find credits ("+language+FindPath(defaultCredits)+"), using default");
        }

        WriteArticle.Init();
    }

    public void LoadDialogScripts(){

        foreach(ConversationAgent ca in FindObjectsOfType(typeof(ConversationAgent))){
            for(int i=0;i<ca.conversations.Count;i++){
                ConversationPart cp = ca.conversations[i] as ConversationPart;
                Script newConvScript = Resources.Load(currentLanguage+FindPath(cp.conversationScript), typeof(Script)) as Script;
                if(newConvScript != null)
                    cp.conversationScript = newConvScript;
                else
                    Debug.LogWarning(cp.conversationScript.name + " in " + currentLanguage + " not found for "+ ca.name + ", using default instead");
            }
        }
    }

	[ContextMenu("BuildFileTable")]
    void BuildFileTable(){
        System.Collections.ArrayList langs = new System.Collections.ArrayList();

        foreach(string s in System.IO.Directory.GetDirectories(Application.dataPath+"/Resources/")){
            langs.Add(s.Replace(Application.dataPath+"/Resources/",""));
        }

        System.Collections.ArrayList scriptsArray = new System.Collections.ArrayList();
        System.Collections.ArrayList scriptPathsArray = new System.Collections.ArrayList();

        FindScripts(Application.dataPath+"/Resources/English",ref scriptsArray,ref scriptPathsArray);

        validLanguages = langs.ToArray(typeof(string)) as string[];

        scripts = scriptsArray.ToArray(typeof(Object)) as Object[];
        scriptPaths = scriptPathsArray.ToArray(typeof(string)) as string[];
    }


    void FindScripts(string dir, ref System.Collections.ArrayList scriptsArray, ref System.Collections.ArrayList scriptPathsArray){
        foreach(string file in System.IO.Directory.GetFiles(dir)){
            string resourcePath = file.Replace(Application.dataPath + "/Resources/", "");
            // Exclude zip files in the Resources folder.
            if (resourcePath.IndexOf(".zip") == -1)
            {
                if(resourcePath.IndexOf(".") != -1){
                    resourcePath = resourcePath.Substring(0,resourcePath.LastIndexOf("."));
                }
                Script s = Resources.Load(resourcePath, typeof(Script)) as Script;

                resourcePath = resourcePath.Replace("English","");

                if(s){
                    scriptsArray.Add(s);
                    scriptPathsArray.Add(resourcePath);
                }else{

                    Debug.LogWarning(file + " not found or isn't of type Script");
                }
            }
        }
        foreach(string directory in System.IO.Directory.GetDirectories(dir)){
            FindScripts(directory,ref scriptsArray,ref scriptPathsArray);
        }
    }

    string FindPath(Script script){
        for(int i = 0; i<scripts.Length; i++){
            if(scripts[i] == script)
                return scriptPaths[i];
        }
        // A script already swapped for another language's is found by the path it was loaded from.
        for(int i = 0; i<scripts.Length; i++){
            foreach(string l in validLanguages){
                if(Resources.Load(l+scriptPaths[i], typeof(Script)) == script)
                    return scriptPaths[i];
            }
        }
        Debug.LogWarning(script.name + " not found.");
        return "";
    }

    bool LanguageIsValid(string language){
        foreach(string s in validLanguages){
            if(s == language){
                return true;
            }
        }
        return false;
    }

    public string GetCredits(){
        return credits.text;
    }

    [ContextMenu("Switch to English")]
    void STE(){
        get.LoadLanguage("English");
        get.LoadDialogScripts();
    }
    [ContextMenu("Switch to Danish")]
    void STD(){
        get.LoadLanguage("Danish");
        get.LoadDialogScripts();
    }
}
