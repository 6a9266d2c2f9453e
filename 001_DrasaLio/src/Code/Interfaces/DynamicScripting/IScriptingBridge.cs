namespace DrasaLio.DynamicScripting {
    public enum ScriptingLanguages { Unknown, CSharp, VisualBasic }
}
