// Stand-in for the maker's FeedbackCommon library: the feedback mail the window hands to the
// program to send.
namespace FeedbackCommon.Models
{
    public class FeedbackMailModel
    {
        public string UserEmailAddress { get; set; }

        public string MailContent { get; set; }

        /// <summary>
        /// The compressed logs; empty when there are none.
        /// </summary>
        public string AttachmentPath { get; set; }
    }
}
