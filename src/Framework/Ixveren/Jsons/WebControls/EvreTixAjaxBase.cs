/*
 * Exposes the hosting page's own public instance methods to browser script through ASP.NET client
 * callbacks. While creating child controls it reflects over the page type, keeps the methods
 * IsPageMethod accepts, and registers one JavaScript function per method, using the C# parameter
 * names as its parameters. Calling that function packs the method name and the URI-encoded
 * arguments into a semicolon-separated string and starts a callback to this control. On the
 * server, RaiseCallbackEvent splits the string, checks the method again and invokes it through
 * MethodReflector, keeping any non-null return as text in functionResult for GetCallbackResult to
 * send back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using EvreTix.Framework.Ixveren.Jsons.WebControls;
using System.Web.UI;
using EvreTix.Reflection;
using System.Web.UI.WebControls;

namespace EvreTix.Framework.Ixveren.Jsons.WebControls
{
    /// <summary>
    /// Acts as the callback target: GetCallbackReference passes this control to
    /// GetCallbackEventReference, so ASP.NET routes every callback from the generated functions to
    /// RaiseCallbackEvent here.
    /// </summary>
    [System.ComponentModel.Description("EvreTix Ajax Framework Library.")]
    [System.Web.UI.ValidationProperty("Text"), System.ComponentModel.Designer(typeof(EvreTixAjaxBaseDesigner))]
    public class EvreTixAjaxBase : WebControl, ICallbackEventHandler
    {
        /// <summary>
        /// Text of the last invoked method's return value. It is reset to null at the start of each
        /// RaiseCallbackEvent, so a void call, a null return or a rejected name all yield null from
        /// GetCallbackResult.
        /// </summary>
        private string functionResult;
        /// <summary>
        /// Names that IsPageMethod refuses even when the page class declares them; built once per
        /// control instance in the constructor, before either CreateChildControls or
        /// RaiseCallbackEvent reads it.
        /// </summary>
        private List<string> syslist;

        /// <summary>
        /// Name of the JavaScript variable holding the packed call string. It is the local variable
        /// in each generated function, the argument expression given to GetCallbackEventReference,
        /// and the parameter of the default callback, so all three must stay the same string.
        /// </summary>
        private const string default_inner_arg = "inner_arg";
        /// <summary>
        /// Suffix that forms a method's client callback name; for example, method Add gives
        /// AddCallback.
        /// </summary>
        private const string default_callback = "Callback";

        public EvreTixAjaxBase()
        {
            syslist =this.SystemMethodList();
        }

        /// <summary>
        /// under most circumstances, registering client script block in Render function was ok.
        /// but for some circumstances, for example, multi tabs were controled by ASP.net, Render function was too late.
        /// so here solve by using the createchildControls
        /// </summary>
        protected override void CreateChildControls()
        {
            ClientScriptManager current = this.Page.ClientScript;
            Type type = this.Page.GetType();

            // Public instance method names of the page type, inherited ones included; an
            // overloaded name appears once per overload.
            List<string> methodlist = MethodReflector.GetMethods(type);
            foreach (string method in methodlist)
            {
                // Drops members declared by Page or its base types, and names in syslist, leaving
                // methods declared on the page's own class chain.
                if (!this.IsPageMethod(type, method))
                {
                    continue;
                }

                // Chooses the client callback: a method with a return value reports to a function
                // named method + Callback, and a void method gets an empty inline function.
                bool hasreturn = MethodReflector.HasReturn(type, method);
                
                // Example: public string Add(int a, int b) yields function Add(a,b){var
                // inner_arg='Add'+';'+encodeURIComponent(a)+';'+encodeURIComponent(b); followed by
                // the callback reference and a closing brace, so calling Add(2,3) in the browser
                // sends Add;2;3.
                string jsmethod = this.GetJsScript(method, this.GetCallbackReference(current, method, hasreturn), MethodReflector.GetArgs(type, method).ToArray());

                // A fresh GUID key means a block is never skipped as already registered; the final
                // true wraps the text in script tags.
                current.RegisterClientScriptBlock(this.GetType(), Guid.NewGuid().ToString(), jsmethod, true);
            }



            base.CreateChildControls();
        }


        /// <summary>
        /// when the function has return, the result will output by this 
        /// </summary>
        public string GetCallbackResult()
        {
            return this.functionResult;
        }


        /// <summary>
        /// <paramref name="eventArgument"/> order:
        /// <para>
        /// first value was javascript methodname.
        /// </para>
        /// <para>
        /// following were parameters input for the javascript function.
        /// </para>
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            //result
            this.functionResult = null;

            //get valid methodname
            string methodname = this.GetJsMethodName(eventArgument);
            // A missing or empty argument, or a name that trims to nothing, ends the call with no
            // result.
            if (string.IsNullOrEmpty(methodname))
            {
                return;
            }

            //method exists and is one of the page's own methods
            if (!this.IsPageMethod(this.Page.GetType(), methodname))
            {
                // The page-method filter from CreateChildControls is applied again because the
                // name comes from the client string, so a callback naming a Page member such as
                // get_Response, or a syslist entry, does nothing.
                return;
            }

            else if (MethodReflector.HasReturn(this.Page.GetType(), methodname))
            {
                // The parameters arrive as unescaped strings, and GetValue converts them to the
                // parameter types. Example: Add;2;3 calls Add(2,3), and the result 5 is stored as
                // the text 5.
                object result = MethodReflector.GetValue(this.Page.GetType(),this.Page, methodname, this.GetJsParameters(eventArgument));
                if (result == null)
                {
                    return;
                }

                // Any return type is sent back only as its ToString text.
                this.functionResult = result.ToString();

            }
            else
            {
                // SetValue returns false when the method cannot be found or when argument
                // conversion or the call itself throws; that false is raised here as an exception.
                if (!MethodReflector.SetValue(this.Page, methodname, this.GetJsParameters(eventArgument)))
                {
                    throw new Exception("cannot set value for the method");
                }

            }
        }

        /// <summary>
        /// Accepts a name only if it is not in syslist and some public instance method of that name
        /// is declared on a type to which a Page cannot be assigned. This excludes Page,
        /// TemplateControl, Control and Object, while a page class, or a custom base page deriving
        /// from Page, passes.
        /// </summary>
        private bool IsPageMethod(Type type, string method)
        {
            if (type == null || string.IsNullOrEmpty(method) || syslist.Contains(method))
            {
                return false;
            }

            foreach (MethodInfo info in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (info.Name == method && info.DeclaringType != null && !info.DeclaringType.IsAssignableFrom(typeof(Page)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the trimmed text before the first semicolon, and passes null or empty input back
        /// unchanged; for example, ' Add ;2;3' gives Add.
        /// </summary>
        private string GetJsMethodName(string eventArgument)
        {
            if (string.IsNullOrEmpty(eventArgument))
            {
                return eventArgument;
            }
            else
            {
                return eventArgument.Split(';')[0].Trim();
            }
        }

        /// <summary>
        /// Returns every segment after the first semicolon, each URI-unescaped to undo
        /// encodeURIComponent. Null input, or input with no semicolon, gives null, which
        /// GetValidArgs counts as zero arguments. Example: Add;a%3Bb;3 gives [a;b, 3].
        /// </summary>
        private string[] GetJsParameters(string eventArgument)
        {
            if (eventArgument == null)
            {
                return null;
            }
            else
            {
                string[] strings = eventArgument.Split(';');
                if (strings.Length < 2)
                {
                    return null;
                }
                else
                {
                    List<string> list = new List<string>();
                    for (int i = 1; i < strings.Length; i++)
                    {
                        // encodeURIComponent escapes semicolons inside values, so splitting before
                        // unescaping keeps such values whole.
                        list.Add(Uri.UnescapeDataString(strings[i]));
                    }

                    return list.ToArray();
                }
            }
        }

        /// <summary>
        /// Builds the script that starts a callback, with this control as target and inner_arg as
        /// the argument, so the generated function's local variable is what gets sent.
        /// </summary>
        private string GetCallbackReference(ClientScriptManager cs, string jsMethodname, bool hasreturn)
        {
            string callbackRef = null;

            if (hasreturn)
            {
                // For a method with a return value, the callback is the bare name method +
                // Callback; this control emits no function of that name.
                callbackRef = cs.GetCallbackEventReference(this, default_inner_arg, jsMethodname + default_callback, null);
            }
            else
            {
                // For a void method, an empty function definition is passed as an expression in
                // place of a name, so the callback completes without any page-supplied handler.
                callbackRef = cs.GetCallbackEventReference(this, default_inner_arg, this.GetDefaultCallbackFunction(jsMethodname), null);

            }

            return callbackRef;
            
        }

        /// <summary>
        /// For method Save this builds function SaveCallback(inner_arg){}.
        /// </summary>
        private string GetDefaultCallbackFunction(string jsMethodName)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("function {0}{1}({2})",jsMethodName,default_callback,default_inner_arg);
            sb.Append("{");
            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the whole client function: a signature from the C# parameter names, a statement
        /// packing the method name and encoded arguments into inner_arg, then the callback
        /// reference as a statement.
        /// </summary>
        private string GetJsScript(string method, string callbackreference, params string[] args)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("function {0}(", method);
            if(args != null && args.Length > 0)
            {
                //function (xxx,yyy)
                foreach (string arg in args)
                {
                    sb.Append(arg + ",");
                }
                // Removes the trailing comma left by the loop, so a,b, becomes a,b.
                sb.Remove(sb.Length - 1, 1);

                
            }
            sb.Append(")");

            sb.Append("{");




            //var inner_arg='methodname' + parameter1 +parameter2 etc.
            // each parameter is encoded and follows a ";".
            sb.AppendFormat("var {0}='{1}'{2};", default_inner_arg, method,this.ArrayToJsString(args));

            //Callback;
            sb.AppendFormat("{0};", callbackreference);

            sb.Append("}");

            return sb.ToString();
        }


        //args string= {"x","y"}, will result = +';'+encodeURIComponent(x)+';'+encodeURIComponent(y) 
        private string ArrayToJsString(params string[] args)
        {
            // A null or empty argument list gives an empty suffix, so a parameterless method sends
            // only its quoted name.
            if (args == null)
            {
                return "";
            }
            else if (args.Length == 0)
            {
                return "";
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                foreach (string str in args)
                {
                    // str is a JavaScript parameter name, not a value; encodeURIComponent runs in
                    // the browser when the generated function executes.
                    sb.Append("+';'+encodeURIComponent(" + str + ")");
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Method names, including property (get_/set_) and event (add_/remove_) accessors, that
        /// IsPageMethod refuses even when a page class declares or overrides them, as compiled page
        /// types do with GetTypeHashCode and ProcessRequest. Repeated entries change nothing,
        /// because the list is only read with Contains.
        /// </summary>
        private List<string> SystemMethodList()
        {
            List<string> syslist = new List<string>();
            syslist.Add("GetTypeHashCode");
            syslist.Add("ProcessRequest");
            syslist.Add("set_TraceEnabled");
            syslist.Add("get_TraceEnabled");
            syslist.Add("set_TraceModeValue");
            syslist.Add("get_TraceModeValue");
            syslist.Add("get_EnableViewStateMac");
            syslist.Add("set_EnableViewStateMac");
            syslist.Add("get_SmartNavigation");
            syslist.Add("set_SmartNavigation");
            syslist.Add("get_IsAsync");
            syslist.Add("add_LoadComplete");
            syslist.Add("remove_LoadComplete");
            syslist.Add("add_PreInit");
            syslist.Add("remove_PreInit");
            syslist.Add("add_PreLoad");
            syslist.Add("remove_PreLoad");
            syslist.Add("add_PreRenderComplete");
            syslist.Add("remove_PreRenderComplete");
            syslist.Add("add_InitComplete");
            syslist.Add("remove_InitComplete");
            syslist.Add("RegisterRequiresViewStateEncryption");
            syslist.Add("add_SaveStateComplete");
            syslist.Add("remove_SaveStateComplete");
            syslist.Add("get_Form");
            syslist.Add("RegisterViewStateHandler");
            syslist.Add("ExecuteRegisteredAsyncTasks");
            syslist.Add("RegisterAsyncTask");
            syslist.Add("AddOnPreRenderCompleteAsync");
            syslist.Add("AddOnPreRenderCompleteAsync");
            syslist.Add("Validate");
            syslist.Add("Validate");
            syslist.Add("GetValidators");
            syslist.Add("VerifyRenderingInServerForm");
            syslist.Add("get_PageAdapter");
            syslist.Add("get_Items");
            syslist.Add("GetDataItem");
            syslist.Add("SetFocus");
            syslist.Add("SetFocus");
            syslist.Add("GetPostBackEventReference");
            syslist.Add("GetPostBackEventReference");
            syslist.Add("GetPostBackClientEvent");
            syslist.Add("GetPostBackClientHyperlink");
            syslist.Add("IsClientScriptBlockRegistered");
            syslist.Add("IsStartupScriptRegistered");
            syslist.Add("RegisterArrayDeclaration");
            syslist.Add("RegisterHiddenField");
            syslist.Add("RegisterClientScriptBlock");
            syslist.Add("RegisterStartupScript");
            syslist.Add("RegisterOnSubmitStatement");
            syslist.Add("RegisterRequiresControlState");
            syslist.Add("RequiresControlState");
            syslist.Add("UnregisterRequiresControlState");
            syslist.Add("RegisterRequiresPostBack");
            syslist.Add("RegisterRequiresRaiseEvent");
            syslist.Add("get_IsPostBackEventControlRegistered");
            syslist.Add("get_IsValid");
            syslist.Add("get_Validators");
            syslist.Add("get_PreviousPage");
            syslist.Add("MapPath");
            syslist.Add("set_Buffer");
            syslist.Add("get_Buffer");
            syslist.Add("set_ContentType");
            syslist.Add("get_ContentType");
            syslist.Add("set_CodePage");
            syslist.Add("get_CodePage");
            syslist.Add("set_ResponseEncoding");
            syslist.Add("get_ResponseEncoding");
            syslist.Add("set_Culture");
            syslist.Add("get_Culture");
            syslist.Add("set_LCID");
            syslist.Add("get_LCID");
            syslist.Add("set_UICulture");
            syslist.Add("get_UICulture");
            syslist.Add("set_AsyncTimeout");
            syslist.Add("get_AsyncTimeout");
            syslist.Add("get_Application");
            syslist.Add("get_ClientScript");
            syslist.Add("get_ClientTarget");
            syslist.Add("set_ClientTarget");
            syslist.Add("get_ClientQueryString");
            syslist.Add("get_ErrorPage");
            syslist.Add("set_ErrorPage");
            syslist.Add("get_IsCallback");
            syslist.Add("get_IsReusable");
            syslist.Add("get_AutoPostBackControl");
            syslist.Add("set_AutoPostBackControl");
            syslist.Add("get_Header");
            syslist.Add("get_IdSeparator");
            syslist.Add("get_MaintainScrollPositionOnPostBack");
            syslist.Add("set_MaintainScrollPositionOnPostBack");
            syslist.Add("get_Master");
            syslist.Add("get_MasterPageFile");
            syslist.Add("set_MasterPageFile");
            syslist.Add("get_MaxPageStateFieldLength");
            syslist.Add("set_MaxPageStateFieldLength");
            syslist.Add("get_Trace");
            syslist.Add("get_Request");
            syslist.Add("get_Response");
            syslist.Add("get_Server");
            syslist.Add("get_Cache");
            syslist.Add("get_Session");
            syslist.Add("get_Title");
            syslist.Add("set_Title");
            syslist.Add("get_Theme");
            syslist.Add("set_Theme");
            syslist.Add("get_StyleSheetTheme");
            syslist.Add("set_StyleSheetTheme");
            syslist.Add("get_User");
            syslist.Add("FindControl");
            syslist.Add("get_IsCrossPagePostBack");
            syslist.Add("get_IsPostBack");
            syslist.Add("get_EnableEventValidation");
            syslist.Add("set_EnableEventValidation");
            syslist.Add("get_EnableViewState");
            syslist.Add("set_EnableViewState");
            syslist.Add("get_ViewStateEncryptionMode");
            syslist.Add("set_ViewStateEncryptionMode");
            syslist.Add("get_ViewStateUserKey");
            syslist.Add("set_ViewStateUserKey");
            syslist.Add("get_ID");
            syslist.Add("set_ID");
            syslist.Add("get_Visible");
            syslist.Add("set_Visible");
            syslist.Add("DesignerInitialize");
            syslist.Add("add_CommitTransaction");
            syslist.Add("remove_CommitTransaction");
            syslist.Add("get_EnableTheming");
            syslist.Add("set_EnableTheming");
            syslist.Add("add_AbortTransaction");
            syslist.Add("remove_AbortTransaction");
            syslist.Add("add_Error");
            syslist.Add("remove_Error");
            syslist.Add("ReadStringResource");
            syslist.Add("get_AppRelativeVirtualPath");
            syslist.Add("set_AppRelativeVirtualPath");
            syslist.Add("TestDeviceFilter");
            syslist.Add("LoadControl");
            syslist.Add("LoadControl");
            syslist.Add("LoadTemplate");
            syslist.Add("ParseControl");
            syslist.Add("ParseControl");
            syslist.Add("RenderControl");
            syslist.Add("Dispose");
            syslist.Add("get_Controls");
            syslist.Add("ResolveUrl");
            syslist.Add("ResolveClientUrl");
            syslist.Add("HasControls");
            syslist.Add("SetRenderMethodDelegate");
            syslist.Add("get_ClientID");
            syslist.Add("add_Disposed");
            syslist.Add("remove_Disposed");
            syslist.Add("get_SkinID");
            syslist.Add("set_SkinID");
            syslist.Add("get_NamingContainer");
            syslist.Add("get_BindingContainer");
            syslist.Add("get_Page");
            syslist.Add("set_Page");
            syslist.Add("get_TemplateControl");
            syslist.Add("set_TemplateControl");
            syslist.Add("get_Parent");
            syslist.Add("get_TemplateSourceDirectory");
            syslist.Add("get_AppRelativeTemplateSourceDirectory");
            syslist.Add("set_AppRelativeTemplateSourceDirectory");
            syslist.Add("get_Site");
            syslist.Add("set_Site");
            syslist.Add("get_UniqueID");
            syslist.Add("add_DataBinding");
            syslist.Add("remove_DataBinding");
            syslist.Add("add_Init");
            syslist.Add("remove_Init");
            syslist.Add("add_Load");
            syslist.Add("remove_Load");
            syslist.Add("add_PreRender");
            syslist.Add("remove_PreRender");
            syslist.Add("add_Unload");
            syslist.Add("remove_Unload");
            syslist.Add("ApplyStyleSheetSkin");
            syslist.Add("DataBind");
            syslist.Add("Focus");
            syslist.Add("ToString");
            syslist.Add("Equals");
            syslist.Add("GetHashCode");
            syslist.Add("GetType");
            return syslist;

        }

    }
}
