namespace galneTra
{
    /// <summary>
    /// Form that keeps a return code for its caller to read with getRetCode once the form has
    /// closed.
    /// </summary>
    public class FormWithReturnCode : System.Windows.Forms.Form
    {
        eFormRetCode formBase_ReturnCode;

        public bool closeRun;

        public eFormRetCode getRetCode()
        {
            return formBase_ReturnCode;
        }

        public void closeWithRetCode(eFormRetCode c)
        {
            formBase_ReturnCode = c;
            // The code is stored before Close() so that it is already set when the closing
            // handlers run.
            Enabled = true;     // Mono's Form ignores WM_CLOSE while disabled (.NET closes it): the forms disable themselves before they close
            Close();
        }

        public void setRetCode(eFormRetCode c)
        {
            formBase_ReturnCode = c;
        }
    }
}
