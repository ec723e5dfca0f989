/*
 * Turns a raw byte stream from a BLE device into typed event packets, then matches those events to
 * the commands that caused them. TryMakePacket peeks at a six-byte header inside a stream
 * transaction. On a bad magic number it drops one byte to resync, and it hands only a fully
 * buffered packet to ParseEvent, which picks a parser by event opcode.
 * ExtractResponsePacketsForCommand chooses, per command opcode, which event opcodes belong to that
 * command and delegates to ProcessResponse or ProcessNoCmdCompleteResponse. Those two scan the
 * caller's list of received events and remove a finished sequence from it. The remaining methods
 * map enum values to display labels and error messages.
 */
using System;
using NorleNo.Common.Base.Containers;
using System.Collections.Generic;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Holds no fields; all state lives in the stream or list the caller passes in.
    /// </summary>
    public static class CyBleUtils
    {
        /// <summary>
        /// Returns one parsed event or null. Null means one of three things: fewer than six bytes
        /// are buffered; the magic number is wrong, in which case one byte has been dropped; or the
        /// header's declared length is not fully buffered yet, in which case nothing was consumed.
        /// A drop leaves the remaining bytes ready for another attempt on the next call.
        /// </summary>
        public static CyBleEventPacket TryMakePacket(CyByteStream buffer)
        {
            // Stays null on every path except a correctly framed packet whose declared length is
            // fully buffered.
            CyBleEventPacket packet = null;

            // if we don't even have enough to get the size, punt
            if (buffer.Count >= 6)
            {
                // start a transaction since we're going to be manipulating the stream directly
                buffer.TransactionStart();

                // The three UInt16 reads happen inside a transaction that is aborted right after,
                // so they only peek: the checks below see the stream as it was before the reads.
                var magicNumber = buffer.ExtractUInt16();
                var dataLength = buffer.ExtractUInt16();
                var opCode = buffer.ExtractUInt16();

                // rewind back to the beginning of the stream
                buffer.TransactionAbort();

                // Because the peek was already rewound, exactly one byte is consumed on a
                // mismatch, inside its own committed transaction. The scan therefore shifts by one
                // byte per call until a magic number lines up.
                if (magicNumber != 0xA7BD)
                {
                    // throw away one uint8 and hope we can resync with the stream
                    buffer.TransactionStart();
                    buffer.ExtractUInt8();
                    buffer.TransactionCommit();
                }
                else if (buffer.Count >= dataLength + 4)
                {
                    // The length field counts the bytes after the first four (magic number and
                    // length), so a dataLength of 10 needs 14 buffered bytes. The stream was
                    // rewound above, so the chosen parser reads the packet from its first header
                    // byte. TryMakePacket itself consumes nothing on this path.
                    packet = CyBleUtils.ParseEvent(opCode, buffer);
                }
            }

            return packet;
        }

        /// <summary>
        /// Dispatches on the event opcode, and every shown case hands the whole stream to that
        /// event type's Parse. The cases group by high byte: 0x04xx covers general device responses
        /// plus 0x047E/0x047F, 0x05xx covers cbfc events, and 0x06xx covers GAP (0x068x, 0x069x,
        /// 0x06FF) and GATT (0x060x, 0x061x) events. Case order has no effect in a switch, so
        /// 0x0403 sitting after 0x040B changes nothing.
        /// </summary>
        private static CyBleEventPacket ParseEvent(UInt16 opCode, CyByteStream buffer)
        {
            switch (opCode)
            {
                // Command Response
                case 0x047E:
                    // Command status (0x047E) and command complete (0x047F) are the bracketing
                    // events that the two Process methods look for. Those methods cast on the
                    // opcode alone, so these two cases must keep producing exactly these types.
                    return CyBleEvtCmdStatus.Parse(buffer);
                case 0x047F:
                    return CyBleEvtCmdComplete.Parse(buffer);

                // general single response events
                case 0x0400:
                    return CyBleEvtGetDeviceIdRsp.Parse(buffer);
                case 0x0401:
                    return CyBleEvtGetSupportedToolVersionRsp.Parse(buffer);
                case 0x0402:
                    return CyBleEvtGetFirmwareVersionRsp.Parse(buffer);
                case 0x0404:
                    return CyBleEvtMiscNotification.Parse(buffer);
                case 0x0405:
                    return CyBleEvtGetSupportedGapRolesRsp.Parse(buffer);
                case 0x0406:
                    return CyBleEvtGetCurrentGapRoleRsp.Parse(buffer);
                case 0x0407:
                    return CyBleEvtGetSupportedGattRolesRsp.Parse(buffer);
                case 0x0408:
                    return CyBleEvtGetCurrentGattRoleRsp.Parse(buffer);
                case 0x040A:
                    return CyBleEvtGetDeviceDescriptionRsp.Parse(buffer);
                case 0x040B:
                    return CyBleEvtGetHardwareVersionRsp.Parse(buffer);
                case 0x0403:
                    return CyBleEvtGetBleStackVersionRsp.Parse(buffer);

                // cbfc events
                case 0x0500:
                    return CyBleEvtCbfcConnectionIndication.Parse(buffer);
                case 0x0501:
                    return CyBleEvtCbfcConnectionConfirmation.Parse(buffer);
                case 0x0502:
                    return CyBleEvtCbfcDisconnectIndication.Parse(buffer);
                case 0x0503:
                    return CyBleEvtCbfcDisconnectConfirmation.Parse(buffer);
                case 0x0504:
                    return CyBleEvtCbfcDataReceivedNotification.Parse(buffer);
                case 0x0505:
                    return CyBleEvtCbfcRxCreditIndication.Parse(buffer);
                case 0x0506:
                    return CyBleEvtCbfcTxCreditIndication.Parse(buffer);

                // gap events (with responses)
                case 0x0680:
                    return CyBleEvtGetDeviceIoCapabilitiesRsp.Parse(buffer);
                case 0x0681:
                    return CyBleEvtGetLocalBDAddrRsp.Parse(buffer);
                case 0x0682:
                    return CyBleEvtGetPeerBDAddrRsp.Parse(buffer);
                case 0x0683:
                    return CyBleEvtGetPeerDeviceHandleRsp.Parse(buffer);
                case 0x0684:
                    return CyBleEvtCurrentConnectionParametersNotification.Parse(buffer);
                case 0x0685:
                    return CyBleEvtGetConnectionParametersRsp.Parse(buffer);
                case 0x0686:
                    return CyBleEvtGetScanParametersRsp.Parse(buffer);
                case 0x0687:
                    return CyBleEvtGetLocalDeviceSecurityRsp.Parse(buffer);
                case 0x0688:
                    return CyBleEvtGetPeerDeviceSecurityRsp.Parse(buffer);
                case 0x0689:
                    return CyBleEvtGetWhiteListRsp.Parse(buffer);
                case 0x068A:
                    return CyBleEvtScanProgressResult.Parse(buffer);

                // gap events (without responses)

                case 0x068D:
                    return CyBleEvtPasskeyEntryRequest.Parse(buffer);
                case 0x068E:
                    return CyBleEvtPasskeyDisplayRequest.Parse(buffer);
                case 0x068F:
                    return CyBleEvtEstablishConnectionRsp.Parse(buffer);
                case 0x0690:
                    return CyBleEvtConnectionTerminatedNotification.Parse(buffer);
                case 0x0691:
                    return CyBleEvtScanStoppedNotification.Parse(buffer);
                case 0x0692:
                    return CyBleEvtPairingRequestReceivedNotificaion.Parse(buffer);
                case 0x0693:
                    return CyBleEvtAuthenticationErrorNotificaion.Parse(buffer);
                case 0x0694:
                    return CyBleEvtConnectionCancelledNotification.Parse(buffer);
                case 0x0695:
                    return CyBleEvtGetBondedDeviceListRsp.Parse(buffer);
                case 0x0696:
                    return CyBleEvtUpdateConnectionParametersNotification.Parse(buffer);
                case 0x0697:
                    return CyBleEvtGetPeerDeviceSecurityKeysRsp.Parse(buffer);

                // internal events
                case 0x06FF:
                    return CyBleEvtInternalScanStopInProgressNotification.Parse(buffer);

                // gatt events (with responses)
                case 0x0600:
                    return CyBleEvtDiscoverAllPrimaryServicesResultProgress.Parse(buffer);
                case 0x0601:
                    return CyBleEvtDiscoverPrimaryServicesByUUIDResultProgress.Parse(buffer);
                case 0x0602:
                    return CyBleEvtFindIncludedServicesResultProgress.Parse(buffer);
                case 0x0603:
                    return CyBleEvtDiscoverAllCharacteristicsResultProgress.Parse(buffer);
                case 0x0604:
                    return CyBleEvtDiscoverCharacteristicsByUUIDResultProgress.Parse(buffer);
                case 0x0605:
                    return CyBleEvtDiscoverAllCharacteristicDescriptorsResultProgress.Parse(buffer);

                case 0x0606:
                    return CyBleEvtReadCharacteristicValueRsp.Parse(buffer);
                case 0x0607:
                    return CyBleEvtReadUsingCharacteristicUUIDRsp.Parse(buffer);
                case 0x0608:
                    return CyBleEvtReadLongCharacteristicValueRsp.Parse(buffer);
                case 0x0609:
                    return CyBleEvtReadMultipleCharacteristicsValueRsp.Parse(buffer);

                case 0x060A:
                    return CyBleEvtReadCharacteristicDescriptorRsp.Parse(buffer);
                case 0x060B:
                    return CyBleEvtReadLongCharacteristicDescriptorRsp.Parse(buffer);

                // gatt events (no responses)

                case 0x060C:
                    return CyBleEvtCharacteristicValueNotification.Parse(buffer);
                case 0x060D:
                    return CyBleEvtCharacteristicValueIndication.Parse(buffer);
                case 0x060E:
                    return CyBleEvtGattErrorNotification.Parse(buffer);
                case 0x060F:
                    return CyBleEvtExchangeGattMtuSizeRsp.Parse(buffer);
                case 0x0610:
                    return CyBleEvtGattStopNotification.Parse(buffer);
                case 0x0611:
                    return CyBleEvtGattTimeoutNotification.Parse(buffer);
                default:
                    // An opcode not listed, such as 0x0409 or 0x068B, goes to a generic parser
                    // instead of ending in a null from this switch.
                    return CyUnknownBleEventPacket.ParseUnknownPacket(buffer);
            }
        }

        /// <summary>
        /// This function returns a list of packets that represents all events associated with a given command
        /// packet. The return of a list of event packets indicates that the command started successfully.
        /// Events that were received "in between" the command packet and command complete event will automatically
        /// be removed from the list of received events in buffer.In an error condition, a list with one event will
        /// be returned. It is still up the caller of this function to clear out all event packets associated with
        /// a given request off of of buffer.
        /// </summary>
        /// <param name="eventPackets">list of received events to be parsed</param>
        /// <param name="cmdPacket"></param>
        /// <returns>a list of events belonging to a valid response otherwise will return null.</returns>
        public static IList<CyBleEventPacket> ExtractResponsePacketsForCommand(IList<CyBleEventPacket> eventPackets, CyBleCommandPacket cmdPacket)
        {
            // Maps each command opcode to how its reply is collected. The trailing arguments list
            // the event opcodes expected between status and complete; with none, the reply is just
            // status then complete. The pairings follow the groups: 0xFCxx commands expect 0x04xx
            // events, 0xFDxx expect 0x05xx, 0xFE8x/0xFE9x/0xFEA0 expect 0x068x/0x069x, and
            // 0xFE0x/0xFE1x expect 0x060x.
            switch (cmdPacket.OpCode)
            {
                case 0xFE80:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE81:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0680);
                case 0xFE82:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0681);
                case 0xFE83:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE84:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0682);
                case 0xFE85:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0683);
                case 0xFE88:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0685);
                case 0xFE89:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE8A:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0686);
                case 0xFE8B:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE8C:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0687);
                case 0xFE8D:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE8E:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0688);
                case 0xFE8F:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0689);
                case 0xFE90:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE91:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE92:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE9E:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0695);
                case 0xFE93:
                    // FE93 is the only isScan case: a matching OK status ends the sequence at once
                    // and is returned alone, so any later events are left in the list.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, true, false);
                case 0xFE94:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE97:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x068F);
                case 0xFE98:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE99:
                    // FE99 uses multiple mode with two event opcodes. Every 0x068D and 0x068E
                    // event after the status is gathered, not just the first, and command complete
                    // is accepted even if none of them arrived.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, 0x068D, 0x068E);
                case 0xFE9A:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE9B:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE9C:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE9D:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0694);
                case 0xFE9F:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFEA0:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0697);
                case 0xFE00:
                    // These four commands go to the variant that also ends on an
                    // attribute-not-found GATT error and gathers every matching event.
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, 0x0600);
                case 0xFE01:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, 0x0601);
                case 0xFE02:
                    // FE02 and FE05 use multiple mode instead: all matching events are gathered,
                    // but only command complete ends the sequence.
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, 0x0602);
                case 0xFE03:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, 0x0603);
                case 0xFE04:
                    return ProcessNoCmdCompleteResponse(eventPackets, cmdPacket.OpCode, 0x0604);
                case 0xFE05:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, true, 0x0605);
                case 0xFE06:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0606);
                case 0xFE07:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0607);
                case 0xFE08:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0608);
                case 0xFE09:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0609);
                case 0xFE0A:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE0B:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE0C:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE0D:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE0E:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x060A);
                case 0xFE0F:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x060B);
                case 0xFE10:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE11:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFE12:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x060F);
                case 0xFE13:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFC00:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0400);
                case 0xFC01:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0401);
                case 0xFC02:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0402);
                case 0xFC03:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0405);
                case 0xFC04:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0406);
                case 0xFC05:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0407);
                case 0xFC06:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0408);
                case 0xFC07:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFC08:
                    // FC08 and FC09 return an empty list at once, without scanning or removing
                    // anything, so any events they cause stay in eventPackets.
                    return new List<CyBleEventPacket>();
                case 0xFC09:
                    return new List<CyBleEventPacket>();
                case 0xFC0A:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x040A);
                case 0xFC0B:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x040B);
                case 0xFC0C:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0403);
                case 0xFC0D:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD00:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD01:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD02:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0501);
                case 0xFD03:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD04:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD05:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false);
                case 0xFD06:
                    return ProcessResponse(eventPackets, cmdPacket.OpCode, false, false, 0x0503);
                default:
                    // An unlisted command opcode gives null, the same value returned while a
                    // listed command's reply is still incomplete.
                    return null;
            }
        }

        /// <summary>
        /// Runs a two-phase scan over the caller's list in arrival order. First it finds the
        /// command status whose CommandOpCode matches; packets before it, even expected events, are
        /// skipped. A non-OK status, or any status when isScan is set, is removed and returned
        /// alone. Otherwise the scan collects expected events and stops at a matching command
        /// complete, returning [status, events..., complete] and removing exactly those packets. If
        /// the list runs out first it returns null and removes nothing, so the same call can be
        /// repeated after more events arrive.
        /// </summary>
        private static IList<CyBleEventPacket> ProcessResponse(IList<CyBleEventPacket> responses, UInt16 cmdOpCode, bool isScan, bool multiple, params UInt16[] evtOpCodes)
        {
            // i holds the index of the matched status and is -1 until one is found. eventRspList
            // holds the indices of collected events, in ascending order because they are added in
            // loop order.
            var i = -1;
            var eventRspList = new List<Int32>();

            // Indices point into the live list, which is modified only just before a return, so
            // they stay valid for the whole scan.
            for (var counter = 0; counter < responses.Count; ++counter)
            {
                if (i == -1)
                {
                    // looking for command complete/status
                    if (responses[counter].OpCode == 0x047E)
                    {
                        var cmdStatus = (CyBleEvtCmdStatus)responses[counter];
                        // A status for a different command leaves i at -1 and the scan goes on, so
                        // replies to other commands interleaved in the list are passed over.
                        if (cmdStatus.CommandOpCode == cmdOpCode)
                        {
                            i = counter;

                            // Returning here, before any events are gathered, means an error reply
                            // removes only the status packet; later packets for this command stay
                            // in the list.
                            if (cmdStatus.Status != CyBleEvtCmdStatus.StatusCode.STATUS_OK || isScan)
                            {
                                // error condition
                                responses.RemoveAt(counter);
                                return new CyBleEventPacket[] { cmdStatus };
                            }
                        }
                    }
                    // Skipping the rest of the loop body keeps the status packet itself, and
                    // everything before it, out of the complete and event checks.
                    continue;
                }

                // looking for command complete
                if (responses[counter].OpCode == 0x047F)
                {
                    // Command complete closes the sequence only once the single expected event has
                    // been collected, when no events are expected, or in multiple mode. Example:
                    // FE06 expects 0x0606. With [status, complete, 0x0606], the complete is seen
                    // first and not accepted, then 0x0606 is collected, and the call returns null
                    // because no later complete follows.
                    if (eventRspList.Count > 0 || evtOpCodes.Length == 0 || multiple)
                    {
                        var cmdComp = (CyBleEvtCmdComplete)responses[counter];
                        if (cmdComp.CommandOpCode != cmdOpCode)
                        {
                            // A complete for another command is passed over, and this continue
                            // also keeps it out of the event check below.
                            continue;
                        }

                        // found the command complete, the sequence of command responses will be the StartOpCode ... EndOpCode
                        var retVal = new CyBleEventPacket[eventRspList.Count + 2];
                        // Worked example: FE06 with [A, status, 0x0606, complete] gives i=1,
                        // eventRspList=[2] and counter=3. It returns the three-slot array [status,
                        // 0x0606, complete] and leaves [A] in the list.
                        retVal[0] = responses[i];
                        retVal[retVal.Length - 1] = responses[counter];
                        for (var x = 0; x < eventRspList.Count; ++x)
                        {
                            retVal[x + 1] = responses[eventRspList[x]];
                        }

                        // Removal goes from the highest index down (complete, then events in
                        // reverse, then status) because counter is above every collected index,
                        // which are all above i. Removing a lower index first would shift the
                        // later ones and delete the wrong packets.
                        responses.RemoveAt(counter);
                        for (var x = eventRspList.Count - 1; x >= 0; --x)
                        {
                            responses.RemoveAt(eventRspList[x]);
                        }
                        responses.RemoveAt(i);
                        return retVal;
                    }
                }

                // the has event been encountered
                if (multiple || (evtOpCodes.Length > 0 && eventRspList.Count == 0))
                {
                    // Outside multiple mode only the first matching event is collected, and
                    // further matches stay in the list untouched. With no expected opcodes,
                    // nothing is ever collected.
                    if (Array.Exists(evtOpCodes, opCode => opCode == responses[counter].OpCode))
                    {
                        eventRspList.Add(counter);
                    }
                }
            }
            // Reached when no matching status was found, or when a status was found but no
            // complete was accepted; in both cases the list is unchanged.
            return null;
        }

        /// <summary>
        /// Works like ProcessResponse without isScan or multiple, but with a second way to finish.
        /// A GATT error notification for this command with code ERR_ATTRIBUTE_NOT_FOUND closes the
        /// sequence in place of command complete, giving [status, events..., error]. Every matching
        /// event after the status is collected, not just the first, and command complete is
        /// accepted whether or not any event arrived.
        /// </summary>
        private static IList<CyBleEventPacket> ProcessNoCmdCompleteResponse(IList<CyBleEventPacket> responses,
                                                                            UInt16 cmdOpCode,
                                                                            params UInt16[] evtOpCodes)
        {
            var i = -1;
            var eventRspList = new List<Int32>();

            for (var counter = 0; counter < responses.Count; ++counter)
            {
                if (i == -1)
                {
                    // looking for command complete/status
                    if (responses[counter].OpCode == 0x047E)
                    {
                        var cmdStatus = (CyBleEvtCmdStatus)responses[counter];
                        if (cmdStatus.CommandOpCode == cmdOpCode)
                        {
                            i = counter;
                            // As in ProcessResponse, a non-OK status is removed and returned
                            // alone, before any event is gathered.
                            if (cmdStatus.Status != CyBleEvtCmdStatus.StatusCode.STATUS_OK)
                            {
                                // error condition
                                responses.RemoveAt(counter);
                                return new CyBleEventPacket[] { cmdStatus };
                            }
                        }
                    }
                }
                else if (responses[counter].OpCode == 0x047F)
                {
                    // looking for command complete
                    var cmdComp = (CyBleEvtCmdComplete)responses[counter];
                    // A complete for another command drops out of the else-if chain, so it is
                    // neither a terminator nor an event.
                    if (cmdComp.CommandOpCode == cmdOpCode)
                    {
                        // found the command complete, the sequence of command responses will be the StartOpCode ... EndOpCode
                        var retVal = new CyBleEventPacket[eventRspList.Count + 2];
                        retVal[0] = responses[i];
                        retVal[retVal.Length - 1] = responses[counter];
                        for (var x = 0; x < eventRspList.Count; ++x)
                        {
                            retVal[x + 1] = responses[eventRspList[x]];
                        }

                        responses.RemoveAt(counter);
                        for (var x = eventRspList.Count - 1; x >= 0; --x)
                        {
                            responses.RemoveAt(eventRspList[x]);
                        }
                        responses.RemoveAt(i);
                        return retVal;
                    }
                }
                else if (responses[counter].OpCode == 0x060E)
                {
                    // an attribute-not-found error ends the procedure
                    var gattError = (CyBleEvtGattErrorNotification)responses[counter];
                    // The cast on opcode alone relies on ParseEvent building a
                    // CyBleEvtGattErrorNotification for every 0x060E packet. Only an error whose
                    // CommandOpCode matches this command is considered.
                    if (gattError.CommandOpCode == cmdOpCode)
                    {
                        // Any other GATT error code for this command ends nothing: the error stays
                        // in the list and the scan goes on, returning null unless a complete or an
                        // attribute-not-found error follows.
                        if(gattError.ErrorCode == (byte)CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_ATTRIBUTE_NOT_FOUND) 
                        {
                            // the sequence of command responses will be the StartOpCode ... error
                            var retVal = new CyBleEventPacket[eventRspList.Count + 2];
                            retVal[0] = responses[i];
                            retVal[retVal.Length - 1] = responses[counter];
                            for (var x = 0; x < eventRspList.Count; ++x)
                            {
                                retVal[x + 1] = responses[eventRspList[x]];
                            }

                            // Uses the same highest-index-first removal as for command complete,
                            // with the error packet in the last slot.
                            responses.RemoveAt(counter);
                            for (var x = eventRspList.Count - 1; x >= 0; --x)
                            {
                                responses.RemoveAt(eventRspList[x]);
                            }
                            responses.RemoveAt(i);
                            return retVal;
                        }
                    }
                }

                // the has event been encountered
                else if (Array.Exists(evtOpCodes, opCode => opCode == responses[counter].OpCode))
                {
                    // Reached only after the status is found, because the first branch takes every
                    // packet while i is -1. A 0x060E packet never gets here, since the branch
                    // above already took it.
                    eventRspList.Add(counter);
                }
            }
            // Nothing was removed, so the caller can repeat the call once more events are
            // buffered.
            return null;
        }

        /// <summary>
        /// Returns a display label for each listed value. Anything else, such as a value cast from
        /// an unlisted number, falls back to the enum's own ToString, which gives the member name
        /// or the number.
        /// </summary>
        public static string GetPrettyNameForEnum(CyDeviceIoCapability capabilities)
        {
            switch (capabilities)
            {
                case CyDeviceIoCapability.DISPLAY_ONLY:
                    return "Display Only";
                case CyDeviceIoCapability.DISPLAY_YES_NO:
                    return "Display Yes/No";
                case CyDeviceIoCapability.KEYBOARD_ONLY:
                    return "Keyboard Only";
                case CyDeviceIoCapability.NO_INPUT_NO_OUTPUT:
                    return "No Input/Output";
                case CyDeviceIoCapability.KEYBOARD_DISPLAY:
                    return "Keyboard Display";
            }
            return capabilities.ToString();
        }

        /// <summary>
        /// Uses the same label-or-ToString pattern; the two data-signing labels are written in
        /// lower case.
        /// </summary>
        public static string GetPrettyNameForEnum(CyLocalDeviceSecurityLevel security)
        {
            switch (security)
            {
                case CyLocalDeviceSecurityLevel.NO_SECURITY:
                    return "No Security";
                case CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_ENCRYPTION:
                    return "Unauthenticated with Encryption";
                case CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_ENCRYPTION:
                    return "Authenticated with Encryption";
                case CyLocalDeviceSecurityLevel.UNAUTHENTICATED_WITH_DATA_SIGNING:
                    return "Unauthenticated with data signing";
                case CyLocalDeviceSecurityLevel.AUTHENTICATED_WITH_DATA_SIGNING:
                    return "Authenticated with data signing";
            }
            return security.ToString();
        }

        public static string GetPrettyNameForEnum(CyBlePacketParamAddr.CyBleAutoBdAddrType addrType)
        {
            switch (addrType)
            {
                case CyBlePacketParamAddr.CyBleAutoBdAddrType.PUBLIC_ADDRESS:
                    return "Public Address";
                case CyBlePacketParamAddr.CyBleAutoBdAddrType.RANDOM_ADDRESS:
                    return "Random Address";
            }
            return addrType.ToString();
        }

        /// <summary>
        /// Turns a command status into a message for display. Unlisted codes print as "Unknown
        /// error code: " followed by the value in decimal, through the UInt16 cast.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtCmdStatus.StatusCode status)
        {
            switch (status)
            {
                case CyBleEvtCmdStatus.StatusCode.STATUS_OK:
                    return "Success.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INVALID_PARAMETER:
                    return "Invalid parameter provided.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INVALID_OPERATION:
                    return "Operation is not valid.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INTERNAL_ERROR:
                    return "An internal error occurred in the device.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_INSUFFICIENT_RESOURCES:
                    return "Insufficient resources to execute command.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_OOB_NOT_AVAILABLE:
                    return "OOB not available.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_NO_CONNECTION:
                    return "No connection available.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_NO_DEVICE_ENTITY:
                    return "No device entity.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_REPEATED_ATTEMTS:
                    return "Error processing repeated attempts.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_GAP_ROLE:
                    return "Error with GAP role.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_TX_POWER_READ:
                    return "Error reading TX power.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_BT_ON_NOT_COMPLETED:
                    return "BT on not completed.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_SEC_FAILED:
                    return "SEC failed.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_WRONG_ENCODING:
                    return "L2CAP PSM has the wrong encoding.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_ALREADY_REGISTERED:
                    return "L2CAP PSM already registered.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_NOT_REGISTERED:
                    return "L2CAP PSM not registered.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_CONNECTION_ENTITY_NOT_FOUND:
                    return "L2CAP connection entity was not found.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_CHANNEL_NOT_FOUND:
                    return "L2CAP channel not found.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_NOT_ENOUGH_CREDITS:
                    return "L2CAP not enough credits.";
                case CyBleEvtCmdStatus.StatusCode.ERROR_L2CAP_PSM_NOT_IN_RANGE:
                    return "L2CAP PSM not in valid range.";
                default:
                    return "Unknown error code: " + (UInt16)status;
            }
        }

        /// <summary>
        /// Handles L2CAP connection result codes, with the same decimal fallback through a UInt16
        /// cast.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleL2capResponseCode status)
        {
            switch (status)
            {
                case CyBleL2capResponseCode.L2CAP_CONNECTION_SUCCESSFUL:
                    return "Success.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_PENDING:
                    return "L2CAP connection pending.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_PSM_UNSUPPORTED:
                    return "L2CAP connection refused; PSM unsupported.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_SECURITY_BLOCK:
                    return "L2CAP connection refused; security blocked.";
                case CyBleL2capResponseCode.L2CAP_CONNECTION_REFUSED_NO_RESOURCE:
                    return "L2CAP connection refused; no resource.";
                default:
                    return "Unknown error code: " + (UInt16)status;
            }
        }

        /// <summary>
        /// Handles GAP authentication codes; the fallback prints the value through a byte cast.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode status)
        {
            switch (status)
            {
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.SUCCESS:
                    return "Success";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_PASSKEY_ENTRY_FAILED:
                    return "GAP authentication error: Passkey entry failed.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_OOB_DATA_NOT_AVAILABLE:
                    return "GAP authentication error: OOB data not available.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_AUTHENTICATION_REQ_NOT_MET:
                    return "GAP authentication error: Authentication requirement not met.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_CONFIRM_VALUE_NOT_MATCH:
                    return "GAP authentication error: Confirm value did not match.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_PAIRING_NOT_SUPPORTED:
                    return "GAP authentication error: Pairing not supported.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_INSUFFICIENT_ENCRYPTION_KEY_SIZE:
                    return "GAP authentication error: Insufficient encryption key size.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_COMMAND_NOT_SUPPORTED:
                    return "GAP authentication error: Command not supported.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_UNSPECIFIED_REASON:
                    return "GAP authentication error: Unspecified error.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_REPEATED_ATTEMTS:
                    return "GAP authentication error: Repeated attempts.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_INVALID_PARAMETERS:
                    return "GAP authentication error: Invalid parameters specified.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_AUTHENTICATION_TIMEOUT:
                    return "GAP authentication error: Timeout.";
                case CyBleEvtAuthenticationErrorNotificaion.CyBleGapAuthenticationErrorCode.AUTH_ERROR_LINK_DISCONNECTED:
                    return "GAP authentication error: Link disconnected.";
                default:
                    return "Unknown error code: " + (byte)status;
            }
        }

        /// <summary>
        /// Handles the GATT error codes carried by the 0x060E notification. ERR_ATTRIBUTE_NOT_FOUND
        /// is also the code that ProcessNoCmdCompleteResponse treats as the end of a sequence.
        /// </summary>
        public static string GetMessageForErrorCode(CyBleEvtGattErrorNotification.CyBleGattErrorCode status)
        {
            switch (status)
            {
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.SUCCESS:
                    return "Success.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_HANDLE:
                    return "GATT error: Invalid handle.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_READ_NOT_PERMITTED:
                    return "GATT error: Read not permitted.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_WRITE_NOT_PERMITTED:
                    return "GATT error: Write not permitted.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_PDU:
                    return "GATT error: Invalid PDU.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_AUTHENTICATION:
                    return "GATT error: Insufficient authentication.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_REQUEST_NOT_SUPPORTED:
                    return "GATT error: Request not supported.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_OFFSET:
                    return "GATT error: Invalid offset.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_AUTHORIZATION:
                    return "GATT error: Insufficient authorization.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_PREPARE_WRITE_QUEUE_FULL:
                    return "GATT error: Write queue full.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_ATTRIBUTE_NOT_FOUND:
                    return "GATT error: Attribute not found.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_ATTRIBUTE_NOT_LONG:
                    return "GATT error: Attribute not long.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_ENC_KEY_SIZE:
                    return "GATT error: Insufficient encryption key size.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INVALID_ATTRIBUTE_LEN:
                    return "GATT error: Invalid attribute length.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_UNLIKELY_ERROR:
                    return "GATT error: Unlikely error.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_ENCRYPTION:
                    return "GATT error: Insufficient encryption.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_UNSUPPORTED_GROUP_TYPE:
                    return "GATT error: Unsupported group type.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_INSUFFICIENT_RESOURCE:
                    return "GATT error: Insufficient resources.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_CCD_IMPROPERLY_CONFIGURED:
                    return "GATT error: CCD improperly configured.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_PROCEDURE_ALREADY_IN_PROGRESS:
                    return "GATT error: Procedure already in progress.";
                case CyBleEvtGattErrorNotification.CyBleGattErrorCode.ERR_OUT_OF_RANGE:
                    return "GATT error: Out of range.";
                default:
                    return "Unknown error code: " + (byte)status;
            }
        }
    }
}
