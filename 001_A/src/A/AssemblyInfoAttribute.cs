namespace A {[System.AttributeUsage(System.AttributeTargets.Assembly,AllowMultiple=false,Inherited=false)]
internal class AssemblyInfoAttribute:System.Attribute{public AssemblyInfoAttribute(string str){}}}
