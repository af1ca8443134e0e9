/*
 * CE decides whether a feature may be used. AB tries the serial numbers in
 * DigitalRune.Licensing.SerialNumbers, then keys registered through AC, then any serial numbers
 * that appear after the calling assemblies' attributes are loaded. If none passes, it throws
 * InvalidOperationException. XX compares the executing assembly's public key token with an
 * embedded value. All shared state is touched only under syncRoot.
 */
using System.Collections.Generic;using System.Diagnostics;using System.Reflection;using System.Threading;using System;
namespace A{internal sealed class CE{private const int RequiredLevel=4;private static bool flaggedLicenseFound;private static JW lastLicenseState;
private static readonly List<string> registeredKeys=new List<string>();
private static readonly object syncRoot=new object();
public static void AC(string key){if(key==null){throw new ArgumentNullException();}
lock(syncRoot){if(registeredKeys.Contains(key)){return;}
// A key is still added when Count is 20, so up to 21 can be stored, but AB tries only the first
// 20.
if(registeredKeys.Count>20){throw new InvalidOperationException();}
registeredKeys.Add(key);}}
public static void AB(int I,string J){
string componentName=J;
int feature=I;
string context=GX.J(1);lock(syncRoot){
int licenseCount=DigitalRune.Licensing.SerialNumbers.Count;
for(int i=0;i<licenseCount&&i<20;i++){if(TryLicense(DigitalRune.Licensing.SerialNumbers[i],context,feature)){return;}}
if(licenseCount==0){
// Registered keys are tried only when no serial numbers existed at the start.
for(int i=0;i<registeredKeys.Count&&i<20;i++){if(TryRegisteredKey(registeredKeys[i],context,feature)){return;}}}
// Building attribute instances runs their constructors, so serial numbers may be added here; the
// next loop starts at licenseCount to try only those.
LoadCallerAttributes();
for(int i=licenseCount;i<DigitalRune.Licensing.SerialNumbers.Count&&i<20;i++){
if(TryLicense(DigitalRune.Licensing.SerialNumbers[i],context,feature)){return;}}
string message;
if(flaggedLicenseFound){
// The message reflects the first matching case: a flagged license was seen, then serial numbers
// exist, then keys were registered, else nothing was supplied.
message=GX.J(163)+componentName+GX.J(182);}else if(DigitalRune.Licensing.SerialNumbers.Count>0){message=GX.J(163)+componentName+GX.J(562);}else if(registeredKeys.Count>0){
message=GX.J(163)+componentName+GX.J(964);}else{message=GX.J(163)+componentName+GX.J(1472);}
if((DigitalRune.GlobalSettings.ValidationLevelInternal&256)!=0){
message+=GX.J(2040)+lastLicenseState;}throw new InvalidOperationException(message);}}
private static void LoadCallerAttributes(){try{
StackFrame[] frames=(new StackTrace()).GetFrames();
// The index starts at 2 to skip this method and AB; any exception is ignored.
for(int i=2;i<frames.Length;i++){(frames[i].GetMethod()).DeclaringType.Assembly.GetCustomAttributes(false);}}
catch{}}
private static bool TryLicense(string license,string context,int feature){RW validator=new RW(license,context);
// Both RequiredLevel and the requested feature must pass GU.
validator.T=false;validator.O=false;if(validator.LM==0||(validator.LM==JW.JW&&!validator.AX&&!validator.FT())){if(validator.GU(RequiredLevel,false)&&validator.GU(feature,false)){return true;}}
if((validator.LM&JW.WW)!=0){flaggedLicenseFound=true;}lastLicenseState=validator.LM;return false;}private static bool TryRegisteredKey(string license,string context,int feature){RW validator=new RW(license,context);
// Unlike serial numbers, a registered key needs FT() to return true.
validator.T=false;validator.O=false;if(validator.LM==0){if(validator.FT()){if(validator.GU(RequiredLevel,false)&&validator.GU(feature,false)){return true;}}}lastLicenseState=validator.LM;return false;}}
internal class XX{internal static void M(){
short mode=1;bool isValid=false;
try{string expectedToken="g7LDkM1RVAQ=";
// Any exception, including a mismatching byte, leaves isValid false.
if(mode==1){if(expectedToken!=null){if(expectedToken.Length>0){byte[] expectedBytes=System.Convert.FromBase64String(expectedToken);if(expectedBytes!=null){AssemblyName assemblyName=new AssemblyName(Assembly.GetExecutingAssembly().FullName);byte[] actualBytes=assemblyName.GetPublicKeyToken();for(int i=0;i<expectedBytes.Length;i++){if(expectedBytes[i]!=actualBytes[i]){throw new Exception();}}
isValid=true;}}}}}
catch{}
if(!isValid){string message="Strong name validation for the assembly '"+GetSimpleName(Assembly.GetExecutingAssembly())+"'  failed. Assembly not strong-named or is tampered.";
throw new Exception(message);}}
/// <summary>
/// The simple name is the text before the first comma of the full name.
/// </summary>
private static string GetSimpleName(Assembly assembly){string name=assembly.FullName;int commaIndex=name.IndexOf(',');
if(commaIndex>=0){name=name.Substring(0,commaIndex);}return name;}}
internal partial class M{}}
