/*
 * A flat row that joins a pest name to a secure choice's name and image, one attribute with its
 * value, and a document name and path; SeccureChoiceSubAttribute is a bool.
 */
using Java.Lang;
using System;

namespace Norritor.PPM.Mobile.Android.Model
{
    public class SecureChoiceDetails : Java.Lang.Object
    {
        public string PestName { get; set; }

        public string SecureChoiceName { get; set; }

        public string SecureChoiceImage { get; set; }

        public string AttributeName { get; set; }

        public string SeccureChoiceAttribute { get; set; }

        public bool SeccureChoiceSubAttribute { get; set; }

        public string DocumentName { get; set; }

        public string DocumentPath { get; set; }

        public string Value { get; set; }
    }
}
