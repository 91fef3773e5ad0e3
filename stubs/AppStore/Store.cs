// Stand-in for the app store's in-app purchase service. It never takes payment: every purchase
// answers "not paid". Only a test's own call to AnswerPaidForTests may make it answer "paid".
using System;
using System.Collections.Generic;

namespace AppStore
{
    public static class Store
    {
        static bool answerPaid;

        /// <summary>Product IDs asked for, in order.</summary>
        public static readonly List<string> Requests = new List<string>();

        public static void AnswerPaidForTests(bool paid) { answerPaid = paid; }

        public static void Purchase(string productId, Action<bool> onResult)
        {
            Requests.Add(productId);
            onResult(answerPaid);
        }
    }
}
