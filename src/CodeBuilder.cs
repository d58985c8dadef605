/*
 * Generates C# source for a register window from a list of register descriptions, writes it to a
 * .cs file next to the given path, compiles that file in memory and keeps an instance of the
 * compiled GlobalRegisters class. All of this runs in the CodeBuilder constructor. A fixed block
 * of using directives is written first, followed by a CodeDOM namespace with a SpecMap class
 * holding one MemoryField per register, and a GlobalRegisters class whose Initialize method builds
 * typed fields, Register objects and register groups from the same descriptions. The file is then
 * closed, read back and compiled. On compile errors the errors are shown and the active MDI child
 * is closed; otherwise the GlobalRegisters instance is stored, and GetTheRWAssembly hands it to
 * callers.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.CodeDom;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.CSharp;
using static RegisterWindowBuilder.RegWin;


namespace RegisterWindowBuilder
{
    /// <summary>
    /// Does all its work in the constructor; afterwards the only state a caller reads is the object
    /// held in _assembly_properties, returned through GetTheRWAssembly.
    /// </summary>
    [Serializable]
    public class CodeBuilder
    {
        /////////////////////
        //Private Variables//
        /////////////////////
        public Object _assembly_properties;
        /// <summary>
        /// Result of compiling the generated register source; its Errors decide whether an instance
        /// is created, and its CompiledAssembly supplies the types for CreateInstance.
        /// </summary>
        private CompilerResults registerResults;
        /// <summary>
        /// Result of the second compile, of the fixed CompiledFunction0 source, made with the same
        /// compiler parameters.
        /// </summary>
        private CompilerResults cr;
        ///////////////////////////
        //Protected Class Members//
        ///////////////////////////
        private String m_Suffix = ".cs";
        ///////////////////////////

        public CodeBuilder(String name,
                           String currentdir,
                           List<Object> parameters)
        {
            //////////////////////////////
            //Initialize Code Generation//
            //////////////////////////////
            int separatorIndex = currentdir.LastIndexOf("\\");
            // Keeps everything up to and including the last backslash, so a path such as
            // C:\work\map.xml becomes C:\work\ and the generated file lands in that folder; with
            // no backslash LastIndexOf gives -1, Substring(0, 0) is used and the file name is
            // relative to the working directory.
            currentdir = currentdir.Substring(0, separatorIndex + 1);
            // FileMode.Create overwrites an existing file of the same name, so each build replaces
            // the previously generated source; a name of Chip1 gives Chip1.cs.
            Stream stream = File.Open(currentdir + name + m_Suffix, FileMode.Create);
            // The same writer serves both generation calls below, so the usings snippet and the
            // namespace end up in one file, in that order.
            StreamWriter streamWriter = new StreamWriter(stream);

            // The provider supplies both the generator that writes the source and the compiler
            // that later builds it.
            CSharpCodeProvider provider = new CSharpCodeProvider();
            ICodeGenerator codeGenerator = provider.CreateGenerator();
            CodeGeneratorOptions codeGeneratorOptions = new CodeGeneratorOptions();
            CompilerParameters compilerParameters = new CompilerParameters();
            ICodeCompiler iCodeCompiler = provider.CreateCompiler();
            // With GenerateInMemory the compiled assembly is loaded into this process and reached
            // through CompiledAssembly for CreateInstance at the end.
            compilerParameters.GenerateInMemory = true;
            // A class library is built, since the generated classes have no entry point.
            compilerParameters.GenerateExecutable = false;
            //////////////////////////////////////////////////////
            //Add All Necessary References to CompilerParameters//
            //////////////////////////////////////////////////////

            compilerParameters.ReferencedAssemblies.Add("System.dll"); //Will always be need to compile in .NET
            compilerParameters.ReferencedAssemblies.Add("System.Windows.Forms.dll"); //Necessary Base Class for Generation
            // DataLib.dll and FixIntLib.dll are referenced by file name, so they must be findable
            // when the compiler runs; a missing one shows up as a compile error through the check
            // near the end.
            compilerParameters.ReferencedAssemblies.Add("DataLib.dll");
            compilerParameters.ReferencedAssemblies.Add("FixIntLib.dll");
            compilerParameters.ReferencedAssemblies.Add("System.Drawing.dll");

            /////////////////////////////////////////
            //Add All Necessary Statements Needed to//
            //Compile a Register Window in C#      //
            /////////////////////////////////////////
            string codeUsings =
            @"using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Analog.Data;
using System.Windows.Forms;
using Analog.FixInt;
using Analog.BaseLib.IC;
using System.Collections.Specialized;
            ";
            ///////////////////////////////////////////
            CodeSnippetCompileUnit snippetCompileUnit = new CodeSnippetCompileUnit(codeUsings);
            // Written before the namespace because C# requires using directives ahead of namespace
            // declarations; the snippet text goes into the file verbatim.
            codeGenerator.GenerateCodeFromCompileUnit(snippetCompileUnit, streamWriter, codeGeneratorOptions);

            //Finish Creating C# Code From According from Field Parameters

            //Create a new namespace called RegisterWindowBuilderIC
            CodeNamespace ns = new CodeNamespace("RegisterWindowBuilderIC");

            //Create a class called "SpecMap" which will be used
            //to group all register related fields.
            CodeTypeDeclaration globalmap = new CodeTypeDeclaration();
            globalmap.IsClass = true;
            // The generated SpecMap derives from BaseSpiSpecMap, so that type must be visible
            // through the usings written above or the compile fails.
            globalmap.BaseTypes.Add("BaseSpiSpecMap");
            globalmap.Name = "SpecMap";
            globalmap.TypeAttributes = TypeAttributes.Public;

            // The generated SpecMap constructor chains to a base constructor; its body is filled
            // by the second loop below with one assignment per register.
            CodeConstructor globalmap_constructor = new CodeConstructor();
            globalmap_constructor.Attributes = MemberAttributes.Public;
            globalmap_constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression());


            //Create the declaration of each register field
            //within the globalmap class.
            foreach (RegisterInfo info in parameters)
            {
                // Adds one public MemoryField per register, named from Name with spaces turned
                // into underscores, so 'Ctrl Reg' becomes Ctrl_Reg; other characters that are
                // invalid in identifiers are kept and show up as compile errors. The foreach casts
                // each element of parameters to RegisterInfo, so any other object type throws
                // InvalidCastException out of the constructor.
                CodeMemberField globalmapmember = new CodeMemberField("MemoryField", info.Name.Replace(' ', '_'));
                globalmapmember.Attributes = MemberAttributes.Public;
                globalmap.Members.Add(globalmapmember);
            }

            //Create the globalmap constructor.
            foreach (RegisterInfo info in parameters)
            {
                // Emits a line such as Ctrl_Reg = new MemoryField(4, 7, write, read, "CR"); where
                // '\x0022' is the double-quote character around the alias. The four values are
                // inserted through their ToString text, so each must already read as valid C# in
                // that position.
                globalmap_constructor.Statements.Add(new CodeSnippetStatement(
                info.Name.Replace(' ', '_') + " = new MemoryField(" + info.Address_Start + ", " + info.Address_Stop +
                ", " + info.Write + ", " + info.Read + ", " + '\x0022' + info.Alias + '\x0022' + ");"));
            }

            globalmap.Members.Add(globalmap_constructor);
            //
            //Create globalRegisters class that inherits from RegisterGroup
            CodeTypeDeclaration globalRegisterClass = new CodeTypeDeclaration();
            globalRegisterClass.IsClass = true;
            // GlobalRegisters derives from RegisterGroup. Each register becomes a field plus an
            // upper-case property on it, and its constructor runs Initialize to fill those fields.
            globalRegisterClass.BaseTypes.Add("RegisterGroup");
            globalRegisterClass.Name = "GlobalRegisters";
            globalRegisterClass.TypeAttributes = TypeAttributes.Public;

            //Create constructor for class globalRegisters
            {
                CodeConstructor constructor = new CodeConstructor();
                constructor.Attributes = MemberAttributes.Public;
                constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression());
                // Because Initialize runs from the constructor, creating the instance at the end
                // of this constructor builds every register immediately.
                constructor.Statements.Add(new CodeSnippetStatement("Initialize();"));

                //Create class method which will initialize each register field
                //+by passing parameters given by XML.
                {
                    // Initialize is generated as one long method: a local SpecMap named map, then
                    // for each register its field objects and its Register, and after all
                    // registers the register groups.
                    CodeMemberMethod initializecomponent = new CodeMemberMethod();
                    initializecomponent.Name = "Initialize";
                    initializecomponent.Attributes = MemberAttributes.Public;

                    {
                        //a) CodeSnippetStatements are being declared as variables so
                        //that shorthand name can be used when populating the
                        //globalRegisters class and any other new classes that are declared.
                        string maplocal = "map";
                        string intf = "IntField";
                        string intlf = "IntListField";
                        string bf = "BoolField";
                        // Every generated NameInt takes a quoted tag from SettingsTags and a value
                        // from SettingsValues at the same index.
                        string namedint = "NameInt";
                        //
                        //i) Declare new instance of globalmap for use
                        //with the initialization all the registers.
                        initializecomponent.Statements.Add(new CodeSnippetStatement(globalmap.Name + " " + maplocal + " = new " + globalmap.Name + "();"));

                        //b) Iterate through each register structure and
                        //create field declarations pertaining to registers.
                        foreach (RegisterInfo info in parameters)
                        {
                            //i) Create new register field
                            CodeMemberField global_classRegisterMember = new CodeMemberField("Register", "_" + info.Alias);
                            // The backing field is named '_' plus Alias and, with CodeDOM's
                            // default member attributes, is private; the property added after the
                            // field loop exposes it. Field names come from Alias while the SpecMap
                            // member and the property come from Name, so both must be unique
                            // across registers for the source to compile.
                            globalRegisterClass.Members.Add(global_classRegisterMember);
                            // cnt is the read position in SettingsTags and SettingsValues, which
                            // hold the settings of all this register's fields back to back. A
                            // 'null' field consumes one entry, NumericTxbx and Slider consume
                            // none, and toggles, combo boxes and unknown types consume 2^Length.
                            // For fields of lengths 1 (toggle), 2 (ComboBox) and 3 ('null'), cnt
                            // goes 0, 2, 6, 7: the toggle reads entries 0 and 1 and the combo box
                            // reads entries 2 to 5.
                            int cnt = 0;//used if register had several CodeSnippetStatement fields
                            //ii) Iterate through register structures to create fields
                            //associated with the parameters of each register.
                            for (int i = 0; i < info.Length.Count; i++)
                            {
                                // Length, FieldType, FieldNames and Value are all read at index i,
                                // so each needs at least as many entries as Length. Length is a
                                // string, and anything other than "1" or "2" goes to the third
                                // handler.
                                switch (info.Length[i])
                                {
                                    //A) First handle the case of register fields which are 2^1 or 1 bit long.
                                    //
                                    ///////////////
                                    //1st Handler//
                                    ///////////////
                                    case "1":
                                        // For a 1-bit field, any type other than "null" is treated
                                        // as a two-state toggle.
                                        switch (info.FieldType[i])
                                        {
                                            // This matches the literal string "null"; a null
                                            // reference in FieldType would fall to default
                                            // instead.
                                            case "null":
                                                // A reserved field is a read-only IntField whose
                                                // label gets ' Reserved' appended, as in IntField
                                                // Bit_0 = new IntField("Bit 0 Reserved", true, 1);
                                                // and no Data value is assigned to it.
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                cnt += 1; //increase cnt because a single register field has been created
                                                break;
                                            default:
                                                //b)Create a bool field because the two setting values are not equal
                                                if (info.SettingsValues[cnt] != info.SettingsValues[cnt + 1])
                                                {
                                                    // Emits a statement such as BoolField En = new
                                                    // BoolField("En", new NameInt("Off", 0), new
                                                    // NameInt("On", 1)); from the entries at cnt and cnt
                                                    // + 1. If those indices run past the end of the
                                                    // lists, the indexer throws out of the constructor,
                                                    // since this case has no try.
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                    bf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') +
                                                    " = new " +
                                                    bf + "(" + '\x0022' +
                                                    info.FieldNames[i] + '\x0022' +
                                                    ", \n new " + namedint + "(" + '\x0022' + info.SettingsTags[cnt] + '\x0022' + ", " +
                                                    info.SettingsValues[cnt] + "),\n new " + namedint + "(" + '\x0022' +
                                                    info.SettingsTags[cnt + 1] + '\x0022' + ", " + info.SettingsValues[cnt + 1] + "));"));
                                                }
                                                //c)Create a reserved field because the field is reserved
                                                else
                                                {
                                                    // Equal values leave nothing to toggle between, so
                                                    // the field is emitted as reserved. Its FieldType in
                                                    // the caller's RegisterInfo is changed to
                                                    // "RegisterError", and the caller still sees that
                                                    // change after this constructor.
                                                    info.FieldType[i] = "RegisterError";
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                        info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                        " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                }
                                                //d)Assign the field its value.
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                int.Parse(info.Value[i]) + ";"));

                                                // Value[i] is parsed at build time, so a non-numeric
                                                // value throws FormatException out of the
                                                // constructor. The Data line above follows whichever
                                                // declaration was chosen, and 2^1 = 2 settings
                                                // entries are consumed in both cases.
                                                cnt += (int)Math.Pow(2, int.Parse(info.Length[i]));
                                                break;
                                        }
                                        break;
                                    //B) Handle all case of register fields which are 2^2 or 2 bits long.
                                    ////////////////
                                    //2nd Handler///
                                    ////////////////
                                    case "2":
                                        switch (info.FieldType[i])
                                        {
                                            case "null":
                                                //a) Create a readOnly register field
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                    " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                cnt += 1; //increase cnt because a single register field has been created
                                                break;
                                            // Two-bit numeric boxes and sliders get the same
                                            // editable IntField with a Data value and consume no
                                            // settings entries, so cnt stays where it is.
                                            case "NumericTxbx":
                                            case "Slider":
                                                //i) Instantiate Slider or numeric text box Register Field
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " +
                                                    intf + "(" + '\x0022' +
                                                    info.FieldNames[i] + '\x0022' +
                                                    ", false, " + info.Length[i] + ");"));
                                                //ii) Assign each Slider Register Field a value
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                int.Parse(info.Value[i]) + ";"));
                                                break;
                                            case "ComboBox":
                                                //i) Instantiate Combobox with properties.
                                                try
                                                {
                                                    // itemstring collects 2^Length NameInt expressions
                                                    // starting at cnt. The last one closes both the
                                                    // IntListField call and the statement with '));'.
                                                    // For Length 2 and cnt 2 it reads entries 2, 3, 4
                                                    // and 5.
                                                    string itemstring = "";
                                                    double power = Math.Pow(2, double.Parse(info.Length[i]));
                                                    // cnt2 walks the settings so that cnt itself is
                                                    // advanced only once, after the try, by the same
                                                    // 2^Length.
                                                    int cnt2 = cnt;
                                                    for (int j = (int)power; j > 0; j--)
                                                    {
                                                        // j counts down to 1, so only the final iteration
                                                        // omits the trailing comma.
                                                        if (j != 1)
                                                        {
                                                            //handle case where each combobox value is followed by a comma
                                                            itemstring = itemstring + "new " + namedint + "(" + '\x0022' +
                                                                info.SettingsTags[cnt2] + '\x0022' + ", " + info.SettingsValues[cnt2] + "),\n";
                                                        }
                                                        else
                                                        {
                                                            //handle last combobox value that is not followed by comma
                                                            itemstring = itemstring + "new " + namedint + "(" + '\x0022' +
                                                                info.SettingsTags[cnt2] + '\x0022' + ", " + info.SettingsValues[cnt2] + "));";
                                                        }
                                                        cnt2 += 1;
                                                    }
                                                    // Emits IntListField Mode = new IntListField("Mode",
                                                    // false, 2, followed by the NameInt list, giving one
                                                    // NameInt per possible value of the field.
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                    intlf + " " +
                                                        info.FieldNames[i].Replace(' ', '_') + " = new " +
                                                        intlf + "(" + '\x0022' +
                                                        info.FieldNames[i] + '\x0022' + ", false, " +
                                                        info.Length[i] + ",\n" + itemstring));
                                                    //ii) Assign each numeric integer list field a value
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                    info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                    int.Parse(info.Value[i]) + ";"));
                                                }
                                                catch
                                                {
                                                    // Any exception in the try ends here with the same
                                                    // message, whether an index past the end of the
                                                    // settings lists or a failed parse. Neither the
                                                    // IntListField declaration nor its Data line is
                                                    // emitted in that case.
                                                    MessageBox.Show("Error on Register: " + info.Name + ". Index was out of range. " +
                                                        "Must be non-negative and less than the size of the collection." +
                                                        "\nPlease verify XML file", "Register Window Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }
                                                // Advancing after the try keeps later fields aligned
                                                // with their settings even when this combo box
                                                // failed.
                                                cnt += (int)Math.Pow(2, int.Parse(info.Length[i]));
                                                break;
                                            default:
                                                //Create a reserved field, as for a failed toggle, because no control fits this type and length
                                                info.FieldType[i] = "RegisterError";
                                                // An unknown FieldType on a 2-bit field becomes a
                                                // reserved IntField, is marked "RegisterError" in
                                                // the caller's RegisterInfo, and still consumes 2^2
                                                // = 4 settings entries.
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                    " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                cnt += (int)Math.Pow(2, int.Parse(info.Length[i]));
                                                break;
                                        }
                                        break;
                                    // Every other Length string comes here, including "0" and
                                    // lengths of 3 or more. The cases match the 2-bit handler,
                                    // except that NumericTxbx and Slider are listed separately
                                    // with identical output.
                                    default:
                                        ///////////////
                                        //3rd Handler//
                                        ///////////////
                                        switch (info.FieldType[i])
                                        {
                                            // Wider reserved fields follow the same pattern, as in
                                            // IntField Spare = new IntField("Spare Reserved",
                                            // true, 5);
                                            case "null":
                                                //a) Create a readOnly register field
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                    " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                cnt += 1; //increase cnt because a single register field has been created
                                                break;
                                            // Like sliders, numeric text boxes consume no settings
                                            // entries, so the next field reads from the same cnt.
                                            case "NumericTxbx":
                                                //i) Instantiate numeric text box with properties.
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " +
                                                    intf + "(" + '\x0022' +
                                                    info.FieldNames[i] + '\x0022' +
                                                    ", false, " + info.Length[i] + ");"));
                                                //ii) Assign each numeric text box a value
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                int.Parse(info.Value[i]) + ";"));
                                                break;
                                            case "Slider":
                                                //i) Instantiate Slider Register Field
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " +
                                                    intf + "(" + '\x0022' +
                                                    info.FieldNames[i] + '\x0022' +
                                                    ", false, " + info.Length[i] + ");"));
                                                //ii) Assign each Slider Register Field a value
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                int.Parse(info.Value[i]) + ";"));
                                                break;
                                            case "ComboBox":
                                                //i) Instantiate Combobox with properties.
                                                //
                                                //Create item string to be added to register field
                                                //named intlf. See DataLib for more info.
                                                try
                                                {
                                                    string itemstring = "";
                                                    // The expected count doubles with each bit: an 8-bit
                                                    // combo box expects 256 consecutive tags and values,
                                                    // so with cnt 0 it reads entries 0 to 255.
                                                    double power = Math.Pow(2, double.Parse(info.Length[i]));
                                                    int cnt2 = cnt;
                                                    for (int j = (int)power; j > 0; j--)
                                                    {
                                                        if (j != 1)
                                                        {
                                                            //handle case where each combobox value is followed by a comma
                                                            itemstring = itemstring + "new " + namedint + "(" + '\x0022' +
                                                                info.SettingsTags[cnt2] + '\x0022' + ", " + info.SettingsValues[cnt2] + "),\n";
                                                        }
                                                        else
                                                        {
                                                            //handle last combobox value that is not followed by comma
                                                            itemstring = itemstring + "new " + namedint + "(" + '\x0022' +
                                                                info.SettingsTags[cnt2] + '\x0022' + ", " + info.SettingsValues[cnt2] + "));";
                                                        }
                                                        cnt2 += 1;
                                                    }
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                    intlf + " " +
                                                        info.FieldNames[i].Replace(' ', '_') + " = new " +
                                                        intlf + "(" + '\x0022' +
                                                        info.FieldNames[i] + '\x0022' + ", false, " +
                                                        info.Length[i] + ",\n" + itemstring));
                                                    //ii) Assign each numeric integer list field a value
                                                    initializecomponent.Statements.Add(new CodeSnippetStatement(
                                                    info.FieldNames[i].Replace(' ', '_') + ".Data = " +
                                                    int.Parse(info.Value[i]) + ";"));
                                                }
                                                catch
                                                {
                                                    MessageBox.Show("Error on Register: " + info.Name + ". Index was out of range. " +
                                                        "Must be non-negative and less than the size of the collection." +
                                                        "\nPlease verify XML file", "Register Window Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                }
                                                // For Length "0", 2^0 = 1 entry is consumed. A
                                                // non-numeric Length throws FormatException here,
                                                // outside any try.
                                                cnt += (int)Math.Pow(2, int.Parse(info.Length[i]));
                                                break;
                                            default:
                                                //Create a reserved field, as for a failed toggle, because no control fits this type and length
                                                info.FieldType[i] = "RegisterError";
                                                initializecomponent.Statements.Add(new CodeSnippetStatement(intf + " " +
                                                    info.FieldNames[i].Replace(' ', '_') + " = new " + intf + "(" + '\x0022' + info.FieldNames[i] +
                                                    " Reserved" + '\x0022' + ", true, " + info.Length[i] + ");"));
                                                // The unknown-type field still consumes 2^Length
                                                // entries so that the fields after it stay aligned
                                                // with their settings.
                                                cnt += (int)Math.Pow(2, int.Parse(info.Length[i]));
                                                break;
                                        }
                                        break;
                                }
                            }

                            //c) Create variable for passing to each generated BoolField, IntField, or IntListField.
                            string defaultarray = "";
                            //iii) Pass parameters to constructor of register.
                            for (int i = info.FieldNames.Count; i > 0; i--)
                            {
                                // defaultarray lists the field variable names from last to first,
                                // so FieldNames A, B, C produce "C,\nB,\nA" and the Register
                                // receives its fields in reverse order. Every name in FieldNames
                                // is listed, reserved fields included, so each one needs a
                                // matching declaration emitted above.
                                if (i != 1)
                                {
                                    defaultarray = defaultarray + info.FieldNames[i - 1].Replace(' ', '_') + ",\n";
                                }
                                else
                                {
                                    defaultarray = defaultarray + info.FieldNames[i - 1].Replace(' ', '_');
                                }
                            }

                            //d) Create new register object and pass all necessary field properties/parameters.
                            initializecomponent.Statements.Add(new CodeSnippetStatement("_" + info.Alias + " = new Register(this, " +
                                '\x0022' + info.Name + '\x0022' + ", " + maplocal + "." + info.Name.Replace(' ', '_') + ",\n" + defaultarray + ");"));

                            // The statement above is _Alias = new Register(this, "Name", map.Name,
                            // fields), which ties the register to its SpecMap MemoryField through
                            // the local map. This snippet only separates registers with blank
                            // lines in the generated file.
                            initializecomponent.Statements.Add(new CodeSnippetStatement("\n\n"));

                            CodeMemberProperty field = new CodeMemberProperty();
                            // The property is named from Name, upper-cased with spaces replaced,
                            // so 'Ctrl Reg' gives CTRL_REG; its getter returns this._Alias.
                            field.Name = info.Name.Replace(' ', '_').ToUpper();
                            field.Type = new CodeTypeReference("Register");
                            field.Attributes = MemberAttributes.Public;

                            field.GetStatements.Add(
                            new CodeMethodReturnStatement(
                                new CodeFieldReferenceExpression(
                                new CodeThisReferenceExpression(), "_" + info.Alias)));

                            globalRegisterClass.Members.Add(field);
                        }
                        //
                        //e) Create register groups for each register
                        foreach (RegisterInfo info in parameters)
                        {
                            // All groups are declared before the loop that fills them, so each
                            // group local exists before any Add call. For alias CR and name Ctrl
                            // Reg this declares _CR_ with the label "Ctrl Reg Register"; the
                            // trailing underscore keeps it distinct from the field _CR.
                            initializecomponent.Statements.Add(new CodeSnippetStatement(
                            "IRegisterGroup _" + info.Alias + "_ = new RegisterLooseGroup(" +
                            '\x0022' + info.Name + " Register" + '\x0022' + ");"));
                        }
                        //
                        //f) Add registers to register groups.

                        foreach (RegisterInfo info in parameters)
                        {
                            // Each group receives only its own register field. These groups are
                            // locals of Initialize, and the shown code keeps no other reference to
                            // them.
                            initializecomponent.Statements.Add(new CodeSnippetStatement(
                            " _" + info.Alias + "_" + ".Add(_" + info.Alias + ");"));
                        }

                        // Initialize and the constructor are added after all per-register fields
                        // and properties have been created.
                        globalRegisterClass.Members.Add(initializecomponent);
                        globalRegisterClass.Members.Add(constructor);
                        // SpecMap and GlobalRegisters are public classes in
                        // RegisterWindowBuilderIC, which gives the full names that CreateInstance
                        // uses at the end.
                        ns.Types.Add(globalmap);
                        ns.Types.Add(globalRegisterClass);

                        codeGenerator.GenerateCodeFromNamespace(ns, streamWriter, codeGeneratorOptions);
                        // The writer must be flushed and the file closed before the read below, so
                        // that the reader sees the complete source.
                        streamWriter.Flush();
                        streamWriter.Close();
                        stream.Close();

                        /////////////////////////////////////
                        //Compile the Dynamic C# Class Above//
                        /////////////////////////////////////
                        StreamReader sourceFile = new StreamReader(currentdir + name + m_Suffix);
                        // The compiled text is exactly what was written to disk, usings included.
                        String myFile = sourceFile.ReadToEnd();
                        sourceFile.Close();
                        // Compiles with the references added above. Errors are collected in
                        // registerResults.Errors and checked after the second compile rather than
                        // here.
                        registerResults = iCodeCompiler.CompileAssemblyFromSource(compilerParameters, myFile);

                        //Make sure you enter-in the actual assembly you want to create as follows:
                        string sAssemblySource =
                          @"using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using Analog.Data;
using System.Windows.Forms;
using Analog.FixInt;
using Analog.BaseLib.IC;
using System.Collections.Specialized;

class CompiledFunction0
{
   public CompiledFunction0(){}
   public double Evaluate(double[] variables)
   {
    double retval=0.1+0.2;
    return retval;
   }
}";
                        //This compiler parameter lets us specify the destination assembly:
                        compilerParameters.OutputAssembly = currentdir;
                        // The second compile reuses compilerParameters, now with OutputAssembly
                        // set to the folder path. Its result goes to cr and plays no part in the
                        // error check or the instance creation below.
                        cr = iCodeCompiler.CompileAssemblyFromSource(compilerParameters, sAssemblySource);

                        //////////////////////////////////////////////
                        //Check for errors in code compiling process//
                        //////////////////////////////////////////////
                        if (registerResults.Errors.Count > 0)
                        {
                            // Each error text gets a trailing newline and the pieces are joined
                            // with no separator, so the message box lists every error on its own
                            // line.
                            string[] errorList = new string[registerResults.Errors.Count];
                            for (int count = 0; count < registerResults.Errors.Count; count++)
                            {
                                errorList[count] = registerResults.Errors[count].ErrorText + "\n";
                            }
                            string errorString = String.Join("", errorList);
                            MessageBox.Show(errorString, "Compilation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            // Requires Application.OpenForms[0] to be an MDI parent with an active
                            // child window, which is closed here.
                            Application.OpenForms[0].ActiveMdiChild.Close();
                            // Returning here leaves _assembly_properties null, and
                            // GetTheRWAssembly then returns null.
                            return;
                        }

                        /////////////////////////////////////
                        //Create an Instance of the Dynamic//
                        //C# Classes                      //
                        ////////////////////////////////////
                        registerResults.CompiledAssembly.CreateInstance("RegisterWindowBuilderIC.SpecMap");
                        // Creating GlobalRegisters runs its constructor and so Initialize, which
                        // builds its own SpecMap; the SpecMap instance from the line above is not
                        // stored. CreateInstance returns null if no type of that name exists in
                        // the assembly.
                        _assembly_properties = registerResults.CompiledAssembly.CreateInstance("RegisterWindowBuilderIC.GlobalRegisters");
                    }
                }
            }
        }
        /////////////////////////////////////////////////////////
        //Function which allows a RegisterWindow Instance to grab//
        //the compiled assembly from the C# code generator      //
        /////////////////////////////////////////////////////////
        public Object GetTheRWAssembly(Object _the_assembly)
        {
            // The argument's value is ignored and overwritten. Because it is passed by value, the
            // caller's variable is unchanged, and only the return value carries the stored
            // GlobalRegisters instance, or null after a failed compile.
            _the_assembly = _assembly_properties;
            return _the_assembly;
        }
    }
}
