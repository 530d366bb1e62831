/*
 * Asks the user, through the question manager registered for ScopeProject, whether comments linked
 * to the data of a recording should be deleted or only unlinked. The decision is passed by ref: a
 * value other than Unknown is kept and no question is asked, and an answer of the wrong type
 * leaves Unknown in place.
 */
using TwinCAT.Measurement.ProjectBase.QuestionManager;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Helper
{
    /// <summary>
    /// Asking questions helper
    /// </summary>
    internal static class QuestionHelper
    {
        /// <summary>
        /// The flag combination that offers Delete and Unlink as the allowed answers.
        /// </summary>
        private static readonly DeleteOrUnlink PossibleAnswers = DeleteOrUnlink.Delete | DeleteOrUnlink.Unlink;
        
        /// <summary>
        /// ask if comments or links should be deleted
        /// </summary>
        /// <param name="deleteOrUnlink">answered question</param>
        internal static void AskDeleteCommentsQuestion(ref DeleteOrUnlink deleteOrUnlink)
        {
            //cases has to be asked
            if (deleteOrUnlink == DeleteOrUnlink.Unknown)
            {
                // Builds the question with the allowed answers, the key "DeleteAutoComments" and
                // Delete as the default answer; the as-cast gives null when the result is not an
                // Answer<DeleteOrUnlink>.
                Answer<DeleteOrUnlink> CommentsAnswer = QuestionerManager.Instance[typeof(ScopeProject)]
                                .AskQuestion(new Question<DeleteOrUnlink>("Delete comments?",
                                                                          "Delete comments that are linked to the data of the recording or remove the link?",
                                                                          QuestionHelper.PossibleAnswers,
                                                                          "DeleteAutoComments",
                                                                          "",
                                                                          DeleteOrUnlink.Delete)) as Answer<DeleteOrUnlink>;

                // With no typed answer the value stays Unknown for the caller to handle.
                if (CommentsAnswer != null)
                {
                    deleteOrUnlink = CommentsAnswer.Result;
                }
            }
        }
    }
}
