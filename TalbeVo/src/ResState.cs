/*
 * Result state for one request: new count, request and queue ids, more-data flags.
 */
using System;


namespace TalbeVo
{
    public class ResState
    {
        public int newCount = 0;

        public String requestID = "";

        public String queueID = "";

        public bool isHasMore = true;
        public bool isUserMore = true;
    }
}
