/*
 * Scans the BGM and SE folders under Resources/Audios and writes a C# source file that declares
 * the enums BGM and SE, whose members are the audio files' names without extension.
 * GenerateAudioEnums calls the two listing methods and builds one CodeDom namespace holding both
 * enums. It then renders that namespace through the C# provider into Scripts/Models/AudioEnums.cs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.Reflection;

/// <summary>    
/// 生成对应的枚举文件   
/// </summary>    
public class AudioEnumGenerator
{

    /// <summary>
    /// 获取BGM文件列表
    /// </summary>
    /// <returns></returns>
    public static List<string> GetBGMNames()
    {
        List<string> nameList = new List<string>();
        string[] names = Directory.GetFiles(Application.dataPath + @"/Resources/Audios/BGM");
        foreach (var name in names)
        {
            // Unity writes a .meta file beside every asset, so skipping them gives each asset
            // exactly one enum member.
            if (name.EndsWith(".meta"))
            {
                continue;
            }
            // The name without extension becomes an enum member, so file names must be valid C#
            // identifiers, and two files that differ only by extension would yield duplicate
            // members.
            string _Name = Path.GetFileNameWithoutExtension(name);
            nameList.Add(_Name);
        }
        return nameList;
    }

    /// <summary>
    /// 获取SE文件列表
    /// </summary>
    /// <returns></returns>
    public static List<string> GetSENames()
    {
        List<string> nameList = new List<string>();
        string[] names = Directory.GetFiles(Application.dataPath + @"/Resources/Audios/SE");
        foreach (var name in names)
        {
            if (name.EndsWith(".meta"))
            {
                continue;
            }
            string _Name = Path.GetFileNameWithoutExtension(name);
            nameList.Add(_Name);
        }
        return nameList;
    }

    /// <summary>
    /// 生成音频文件的枚举代码
    /// </summary>
    public static void GenerateAudioEnums()
    {
        //声明CodeDom
        CodeCompileUnit unit = new CodeCompileUnit();

        //声明BGM枚举
        CodeNamespace m_BGMNamespace = new CodeNamespace();
        CodeTypeDeclaration BGM = new CodeTypeDeclaration("BGM");
        BGM.IsEnum = true;
        BGM.TypeAttributes = TypeAttributes.Public;

        var bgmNames = GetBGMNames();
        // Members are emitted in the order Directory.GetFiles returns them, so BGM's first file
        // gets value 0 and the numbering follows that listing.
        foreach (var item in bgmNames)
        {
            //声明一个枚举变量
            CodeMemberField field = new CodeMemberField(typeof(System.Enum), item);
            field.Attributes = MemberAttributes.Public | MemberAttributes.Static;
            BGM.Members.Add(field);
        }
        m_BGMNamespace.Types.Add(BGM);

        //声明SE枚举
        var seNames = GetSENames();

        CodeTypeDeclaration SE = new CodeTypeDeclaration("SE");
        SE.IsEnum = true;
        SE.TypeAttributes = TypeAttributes.Public;
        
        //声明一个枚举变量
        CodeMemberField Nonefield = new CodeMemberField(typeof(System.Enum), "none = 0");
        // The initializer is part of the name text, so the output reads none = 0 and the
        // file-based members after it count up from 1.
        SE.Members.Add(Nonefield);
        
        foreach (var item in seNames)
        {
            //声明一个枚举变量
            CodeMemberField field = new CodeMemberField(typeof(System.Enum), item);
            field.Attributes = MemberAttributes.Public | MemberAttributes.Static;
            SE.Members.Add(field);
        }

        m_BGMNamespace.Types.Add(SE);
        unit.Namespaces.Add(m_BGMNamespace);

        CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp");
        CodeGeneratorOptions options = new CodeGeneratorOptions();
        options.BracingStyle = "C";
        options.BlankLinesBetweenMembers = true;
        //生产代码
        using (StreamWriter sw = new StreamWriter(Application.dataPath + "/Scripts/Models/AudioEnums.cs"))
        {
            provider.GenerateCodeFromCompileUnit(unit, sw, options);
        }
    }
}
